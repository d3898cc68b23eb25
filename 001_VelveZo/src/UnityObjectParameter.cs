/*
 * Parameter holding a Unity object that persists only an integer ID, not the object. Setting the
 * value registers the object and stores its ID, taken from _objectRef when present or from
 * SerializedObjectReference.main otherwise. Reading the value resolves that ID again through the
 * same two sources.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UnityObjectParameter : Parameter
{
    private System.Type _objectType = typeof(UnityEngine.Object);

    public override object value {
        get {

            CheckObject();

            return _value;
        }
        set {
            // Null clears the value; the ID then falls to -1 below, which ToDict writes out.
            if(value == null) {
                _value = null;
            }
            else {
                base.value = (UnityEngine.Object)value;
            }

            if ((UnityEngine.Object)base.value != null) {
                if (_objectRef == null) {
                    _valueID = SerializedObjectReference.main.GetObjectID((UnityEngine.Object)base.value);
                }
                else {
                    _valueID = _objectRef.AddObjectReference((UnityEngine.Object)base.value);
                }
            }
            else {
                _valueID = -1;
            }
        }
    }

    private int _valueID = -1;

    public UnityObjectParameter(string paramName, UnityEngine.Object val, System.Type objectType) : base(paramName, val) {
        _objectType = objectType;
    }

    private void CheckObject() {
        object obj = null;
        if (_objectRef != null) {
            obj = _objectRef.GetObjectReference(_valueID);
        }
        if(obj == null) {
            obj = SerializedObjectReference.main.GetObject(_valueID);
        }

        // A failed lookup leaves the previous _value in place rather than clearing it.
        if (obj != null && obj != DBNull.Value) {
            _value = obj;
        }

        
    }

    public override Type rawValueType {
        get {
            return _objectType;
        }
    }

    public override Dictionary<string, object> ToDict() {
        Dictionary<string, object> dict = base.ToDict();
        dict["value"] = _valueID;
        return dict;
    }

    protected override void LoadValueFromDict(Dictionary<string, object> data) {
        // Only the ID is restored; the object itself is looked up on the next read of value.
        _valueID = (int)data["value"];
    }
}
