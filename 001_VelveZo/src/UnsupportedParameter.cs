/*
 * Parameter that places its raw value into the dict unchanged and loads it back unchanged, with no
 * type conversion.
 */
using System.Collections.Generic;

using UnityEngine;

public class UnsupportedParameter : Parameter
{
    public UnsupportedParameter(string paramName, object val) : base(paramName, val) {

    }

    public override Dictionary<string, object> ToDict() {
        Dictionary<string, object> dict = base.ToDict();
        dict["value"] = _value;

        return dict;
    }

    protected override void LoadValueFromDict(Dictionary<string, object> data) {
        _value = data["value"];
    }
}
