/*
 * Float-valued parameter that writes its value into the dict and reads it back as a float.
 */
using System.Collections.Generic;

using UnityEngine;

public class NumberParameter : Parameter
{
    public float floatValue { get { return (float)_value; } set { _value = value; } }
    public override System.Type rawValueType { get { return typeof(float); } }

    public NumberParameter(string paramName, float val) : base(paramName, val) {

    }

    public override Dictionary<string, object> ToDict() {
        Dictionary<string, object> dict = base.ToDict();
        dict["value"] = (float)_value;
        return dict;
    }

    protected override void LoadValueFromDict(Dictionary<string, object> data) {
        // A whole-number value stored as an int, such as 3, is converted to 3f, since unboxing an
        // int directly as float would throw.
        if (data["value"].GetType() == typeof(int)) {
            _value = (float)((int)data["value"]);
        }
        else
            _value = (float)data["value"];
    }
}
