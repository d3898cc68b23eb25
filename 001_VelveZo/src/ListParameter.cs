/*
 * Holds a list of values of one element type as a parameter, keeping a parallel list of
 * per-element Parameter objects that drive serialization. The element type fixes the concrete List
 * type through rawValueType. ToDict writes the type name and each element's dict, and
 * LoadValueFromDict reads them back.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[UnityEngine.Scripting.Preserve]
public class ListParameter : Parameter
{
    protected Type _valType;
    public IList listValue => _value as IList;
    public override Type rawValueType { get { return typeof(List<>).MakeGenericType(new Type[] { _valType }); } }

    protected List<Parameter> _paramList = new List<Parameter>();
    private static System.Random _rand = new System.Random();
    private int _uniqueID = -1;

    protected int _itemHeight = 20;

    /// <summary>
    /// Drawn height grows by _itemHeight per element, e.g. three elements give 40 + 20*3 = 100.
    /// </summary>
    public override int height { get { return 40 + _itemHeight * listValue.Count; } }

    public ListParameter(string paramName, IList val, Type valType) : base(paramName, val) {
        _valType = valType;
        // Replaces the passed-in value with a new empty List of the element type, so the refresh
        // below starts with no elements.
        _value = Activator.CreateInstance(rawValueType);

        RefreshParamList();

        _uniqueID = _rand.Next(9999999);
    }

    public void SetupList() {

    }

    private void RefreshParamList() {
        _paramList.Clear();
        for(int i = 0; i < listValue.Count; i++) {
            Parameter p = CreateDefaultParameter("Elem" + i, _valType, listValue[i]);
            _paramList.Add(p);
        }
    }

    private void AddParam() {
        // Appends to _paramList and the raw list together so that index i in both refers to the
        // same element.
        Parameter p = CreateDefaultParameter("Elem" + _paramList.Count, _valType);
        _paramList.Add(p);
        listValue.Add(p.value);
        OnAdd();
    }

    protected virtual void OnAdd() {

    }

    public override Dictionary<string, object> ToDict() {
        Dictionary<string, object> dict = base.ToDict();

        List<object> valItemList = new List<object>();
        for(int i = 0; i < _paramList.Count; i++) {
            valItemList.Add(_paramList[i].ToDict());
        }

        dict["listValueType"] = _valType.AssemblyQualifiedName;
        dict["value"] = valItemList;
        return dict;
    }

    protected override void LoadValueFromDict(Dictionary<string, object> data) {
        List<object> valItemList = (List<object>)data["value"];
        _valType = Type.GetType((string)data["listValueType"]);
        _value = Activator.CreateInstance(rawValueType);

        for(int i = 0; i < valItemList.Count; i++) {
            var p = CreateDefaultParameter((Dictionary<string, object>)valItemList[i]);
            _paramList.Add(p);
            listValue.Add(_paramList[i].value);
        }
        // Rebuilds _paramList from the loaded list values, naming each element Elem followed by
        // its index.
        RefreshParamList();
    }
}
