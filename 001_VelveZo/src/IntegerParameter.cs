using System.Collections.Generic;

using UnityEngine;

public class IntegerParameter : Parameter
{
    public override System.Type rawValueType { get { return typeof(int); } }

    public IntegerParameter(string paramName, int val) : base(paramName, val) {

    }

    public override Dictionary<string, object> ToDict() {
        Dictionary<string, object> dict = base.ToDict();
        dict["value"] = (int)_value;
        return dict;
    }

    /// <summary>
    /// A number saved with a fraction comes back as a float, so it is converted rather than unboxed.
    /// </summary>
    protected override void LoadValueFromDict(Dictionary<string, object> data) {
        _value = System.Convert.ToInt32(data["value"]);
    }
}
