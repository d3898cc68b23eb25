/*
 * A Parameter holding a bool: it reports bool as its raw type and keeps the value under "value"
 * next to the base fields.
 */
using System.Collections.Generic;

using UnityEngine;

public class BooleanParameter : Parameter
{
    public override System.Type rawValueType { get { return typeof(bool); } }

    public BooleanParameter(string paramName, bool val) : base(paramName, val) {

    }

    public override Dictionary<string, object> ToDict() {
        Dictionary<string, object> dict = base.ToDict();
        dict["value"] = (bool)_value;
        return dict;
    }

    protected override void LoadValueFromDict(Dictionary<string, object> data) {
        // A missing "value" key or a non-bool value throws here.
        _value = (bool)data["value"];
    }
}
