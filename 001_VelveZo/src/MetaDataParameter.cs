/*
 * Parameter wrapping script-thread metadata: setting metaData also stores it as the base value,
 * and loading from a dict restores nothing.
 */
using System.Collections.Generic;

using UnityEngine;

public class MetaDataParameter : Parameter
{
    private ScriptThreadMetaData _metaData;
    public ScriptThreadMetaData metaData { get { return _metaData; } set { _metaData = value; _value = _metaData; } }


    public MetaDataParameter(string pName) : base(pName, null) {

    }

    public override Dictionary<string, object> ToDict() {
        return base.ToDict();
    }

    protected override void LoadValueFromDict(Dictionary<string, object> data) {

    }
}
