using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Graph node that runs one StaticScriptCommands method. Arguments come from the saved parameter
/// values, or from the data node linked to a parameter's port; a value-returning command offers its
/// result on the "Return" port.
/// </summary>
public class ScriptCommandNodeContent : GraphNodeContent
{
    private string _commandName = "";
    private ScriptCommand _command;
    private bool _active = true;
    private bool _alwaysActive = false;
    private bool _valueOnly = false;

    private ReturnPort _returnPort;
    private List<ParameterPort> _parameterPorts = new List<ParameterPort>();

    private const int headerHeight = 40;

    public string commandName { get { return _commandName; } }
    public ScriptCommand command { get { return _command; } }
    /// <summary>
    /// An inactive node is stepped over; [AlwaysActive] commands cannot be switched off.
    /// </summary>
    public bool active { get { return _active || _alwaysActive; } }
    /// <summary>
    /// Null for commands returning void or IEnumerator.
    /// </summary>
    public ReturnPort returnPort { get { return _returnPort; } }

    public ScriptCommandNodeContent() {
    }

    /// <summary>
    /// Object parameters keep their ids in the owning Script's local table.
    /// </summary>
    private IUnityObjectReference objectReference {
        get {
            Script script = (nodeRef != null && nodeRef.graphRef != null) ? nodeRef.graphRef.referenceObject as Script : null;
            if (script != null) {
                return script.serializedObjects;
            }
            return null;
        }
    }

    /// <summary>
    /// An unknown command name throws here, so the node loads as UndefinedNodeContent.
    /// </summary>
    private void CreateCommand() {
        _command = new ScriptCommand(_commandName, objectReference);
        _command.Init();
        _alwaysActive = _command.GetAttribute<AlwaysActiveAttribute>() != null;
        _valueOnly = _command.GetAttribute<HideNextLastPortsAttribute>() != null;
    }

    public override Dictionary<string, object> ToDict() {
        Dictionary<string, object> conDict = base.ToDict();
        conDict.Add("commandName", _commandName);
        conDict.Add("active", _active);

        List<object> paramList = new List<object>();
        if (_command != null) {
            for (int i = 0; i < _command.parameterCount; i++) {
                Parameter p = _command.GetParameter(i);
                // The thread's metadata is handed over at run time and never saved.
                if (!(p is MetaDataParameter)) {
                    paramList.Add(p.ToDict());
                }
            }
        }
        conDict.Add("parameters", paramList);
        return conDict;
    }

    /// <summary>
    /// Saved parameters are matched by name, so a parameter added to the command since keeps its
    /// default and one removed is dropped.
    /// </summary>
    protected override void LoadFromDict(Dictionary<string, object> dict) {
        base.LoadFromDict(dict);
        _commandName = (string)dict["commandName"];
        if (dict.ContainsKey("active")) {
            _active = (bool)dict["active"];
        }

        CreateCommand();

        if (dict.ContainsKey("parameters")) {
            foreach (Dictionary<string, object> paramData in (List<object>)dict["parameters"]) {
                Parameter p = _command.GetParameter((string)paramData["name"]);
                if (p != null) {
                    p.LoadFromDict(paramData);
                }
            }
        }
    }

    /// <summary>
    /// Flow ports "Last" and "Next" (unless hidden), "Next_" + choice per choice, "Next_" + index per
    /// item of a variable-choice list, a data port per parameter (named as the parameter) and
    /// "Return" for a value.
    /// </summary>
    public override void InitializePorts() {
        if (_command == null) {
            CreateCommand();
        }

        _parameterPorts.Clear();
        _returnPort = null;

        Vector2 size = nodeSize;

        if (!_valueOnly) {
            nodeRef.RegisterPort(new LastPort(nodeRef, "Last", new Vector2(-4, 12)));
            if (_command.GetAttribute<HideDefaultNextNodeAttribute>() == null) {
                nodeRef.RegisterPort(new NextPort(nodeRef, "Next", new Vector2(size.x + 4, 12)));
            }
        }

        MultipleChoiceNodeAttribute multipleChoice = _command.GetAttribute<MultipleChoiceNodeAttribute>();
        if (multipleChoice != null) {
            for (int i = 0; i < multipleChoice.choiceCount; i++) {
                nodeRef.RegisterPort(new NextPort(nodeRef, "Next_" + multipleChoice.choices[i], new Vector2(size.x + 4, headerHeight + i * 18)));
            }
        }

        VariableChoiceNodeAttribute variableChoice = _command.GetAttribute<VariableChoiceNodeAttribute>();
        if (variableChoice != null) {
            Parameter listParam = _command.GetParameter(variableChoice.listParameterName);
            IList items = listParam != null ? listParam.value as IList : null;
            for (int i = 0; items != null && i < items.Count; i++) {
                nodeRef.RegisterPort(new NextPort(nodeRef, "Next_" + i, new Vector2(size.x + 4, variableChoice.yBase + i * variableChoice.yInterval)));
            }
        }

        List<HideParamPortAttribute> hiddenPorts = _command.GetAttributes<HideParamPortAttribute>();
        float y = headerHeight;
        for (int i = 0; i < _command.parameterCount; i++) {
            Parameter p = _command.GetParameter(i);
            if (!(p is MetaDataParameter) && hiddenPorts.Find(att => att.paramName == p.name) == null) {
                ParameterPort port = new ParameterPort(nodeRef, p.name, new Vector2(-4, y), p.rawValueType);
                nodeRef.RegisterPort(port);
                _parameterPorts.Add(port);
            }
            y += p.height;
        }

        if (_command.returnType != typeof(void) && !typeof(IEnumerator).IsAssignableFrom(_command.returnType)) {
            _returnPort = new ReturnPort(nodeRef, "Return", new Vector2(size.x + 4, size.y - 10), _command.returnType);
            nodeRef.RegisterPort(_returnPort);
        }
    }

    /// <summary>
    /// Pulls every linked data port into its parameter; unlinked parameters keep their saved value.
    /// </summary>
    public void LoadParameters() {
        foreach (ParameterPort port in _parameterPorts) {
            if (port.connectionCount > 0) {
                object val = port.PullValue();
                // An int source may feed a float parameter; it is stored as a float like any other.
                if (val is int && port.parameterType == typeof(float)) {
                    val = (float)(int)val;
                }
                _command.GetParameter(port.name).SetValueFromScript(val);
            }
        }
    }

    /// <summary>
    /// A node pulled through its "Return" port runs its command then and there.
    /// </summary>
    public override object GetValue() {
        if (_returnPort == null) {
            return null;
        }
        LoadParameters();
        return _command.Execute();
    }

    /// <summary>
    /// The port a command opens with ScriptThreadMetaData.TriggerParallelThread(id): "Next_" + id,
    /// or null when the node has none.
    /// </summary>
    public NextPort GetParallelPort(string parallelID) {
        return nodeRef.GetPort("Next_" + parallelID) as NextPort;
    }
}
