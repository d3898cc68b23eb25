/*
 * String-valued parameter whose dict form stores the string under the value key; loading reads it
 * back with a cast, so a non-string entry throws.
 */
using System.Collections.Generic;

using UnityEngine;

public class StringParameter : Parameter
{
    public string stringValue { get { return (string)_value; } set { _value = value; } }
    public override System.Type rawValueType { get { return typeof(string); } }

    public StringParameter(string paramName, string val) : base(paramName, val) {

    }

    public override Dictionary<string, object> ToDict() {
        Dictionary<string, object> dict = base.ToDict();
        dict["value"] = (string)_value;
        return dict;
    }

    protected override void LoadValueFromDict(Dictionary<string, object> data) {
        _value = (string)data["value"];
    }
}
