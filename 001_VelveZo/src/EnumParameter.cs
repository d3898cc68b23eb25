using System;
using System.Collections.Generic;

using UnityEngine;

public class EnumParameter : Parameter
{
    private Type _enumType;

    public override Type rawValueType { get { return _enumType; } }

    /// <summary>
    /// With no default the value is the enum's first declared member.
    /// </summary>
    public EnumParameter(string paramName, Enum val, Type enumType) : base(paramName, val) {
        _enumType = enumType;
        if (_value == null) {
            Array members = Enum.GetValues(enumType);
            _value = members.Length > 0 ? members.GetValue(0) : Activator.CreateInstance(enumType);
        }
    }

    /// <summary>
    /// Saved as the member's number, so reordering the enum changes what saved graphs load as.
    /// </summary>
    public override Dictionary<string, object> ToDict() {
        Dictionary<string, object> dict = base.ToDict();
        dict["value"] = Convert.ToInt32(_value);
        return dict;
    }

    protected override void LoadValueFromDict(Dictionary<string, object> data) {
        _value = Enum.ToObject(_enumType, Convert.ToInt32(data["value"]));
    }
}
