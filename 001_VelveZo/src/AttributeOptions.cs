using UnityEngine;

//=========================================================================

/// <summary>
/// Marks a node method as always active.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class AlwaysActiveAttribute : System.Attribute {
    public AlwaysActiveAttribute() { }
}

//=========================================================================

/// <summary>
/// Assigns a category to a command method.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class CommandCategoryAttribute : System.Attribute {
    /// <summary>
    /// The category is stored as given, with no check.
    /// </summary>
    public readonly string category;

    public CommandCategoryAttribute(string cat) {
        category = cat;
    }
}

//=========================================================================

/// <summary>
/// Marks a method as deprecated.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class DepricatedAttribute : System.Attribute {
    public DepricatedAttribute() { }
}

//=========================================================================

/// <summary>
/// Determines whether or not object attached to the node MUST be unique.
/// 
/// Unique objects such as instantiated script classes will MUST be unique.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class DisableCopiesAttribute : System.Attribute {
    public DisableCopiesAttribute() { }
}

//=========================================================================

/// <summary>
/// Hides the default next node port on the node.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class HideDefaultNextNodeAttribute : System.Attribute {
    public HideDefaultNextNodeAttribute() { }
}

//=========================================================================

/// <summary>
/// The settings on the node from the attribute will hide the last 2 ports
/// on the node. This is used for things like the node list
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class HideNextLastPortsAttribute : System.Attribute {
    public HideNextLastPortsAttribute() { }
}

//=========================================================================

/// <summary>
/// Hides the port of the named parameter on the node.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
public class HideParamPortAttribute : System.Attribute {
    /// <summary>
    /// AllowMultiple lets one method hide several ports, one attribute per parameter.
    /// </summary>
    private string _paramName = "";

    /// <summary>
    /// The name must match the method's parameter name exactly to hide its port.
    /// </summary>
    public string paramName { get { return _paramName; } }

    public HideParamPortAttribute(string param) {
        _paramName = param;
    }
}

//=========================================================================

/// <summary>
/// Controls display names for node parameters. Sometimes they need options
/// with spaces and other special characters that would fail in code.
/// 
/// For example, parameter names become variable names, so 'my list' would
/// not work in that case. Thus, a parameter could be 'myList' but have its
/// name listed ion the node as 'my list' by using a display name.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
public class ParamDisplayNameAttribute : System.Attribute {
    private string _paramName = "";
    private string _niceName = "";

    public string paramName { get { return _paramName; } }

    public string niceName { get { return _niceName; } }

    /// <summary>
    /// Repeat the attribute for each renamed parameter; param must be the code name, nice the shown
    /// label.
    /// </summary>
    public ParamDisplayNameAttribute(string param, string nice) {
        _paramName = param;
        _niceName = nice;
    }
}

//=========================================================================

/// <summary>
/// Sets init values for parameters, mostly used for setting object field
/// values of classes.
/// 
/// For example, the condition node uses this to instantiate a set class
/// and populate it's list of choices with the possible options from the enum.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
public class ParameterClassTypeAttribute : System.Attribute {
    private string _paramName = "";
    private string _parameterClassTypeName = "";
    private object[] _ctorParams = new object[0];

    public string paramName
    {
        get { return _paramName; }
    }

    public System.Type parameterClassType
    {
        // Type.GetType returns null when the name cannot be resolved, such as a short name for a
        // type in another assembly, so callers must check.
        get { return System.Type.GetType(_parameterClassTypeName); }
    }

    public object[] constructorParams
    {
        get { return _ctorParams; }
    }

    /// <summary>
    /// ctorParams are kept as given and passed to the constructor of the named class.
    /// </summary>
    public ParameterClassTypeAttribute(string parameter, string parameterClassName, params object[] ctorParams) {
        _paramName = parameter;
        _parameterClassTypeName = parameterClassName;
        _ctorParams = ctorParams;
    }
}

//========================================================================

/// <summary>
/// Tells a node to use a multiple choice from enum selection in the 
/// inspector item pane. Used for things like state changes.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class MultipleChoiceNodeAttribute : System.Attribute
{
    string[] _choices;

    public string[] choices
    {
        get { return _choices; }
    }

    /// <summary>
    /// Throws if choices is null, which an explicit null argument can produce.
    /// </summary>
    public int choiceCount
    {
        get { return _choices.Length; }
    }

    public MultipleChoiceNodeAttribute(params string[] choiceNames)
    {
        _choices = choiceNames;
    }
}

//=========================================================================

/// <summary>
/// Allows you to set the width of a graph node.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class NodeWidthAttribute : System.Attribute
{
    /// <summary>
    /// 200 is only the field default; the constructor always overwrites it.
    /// </summary>
    private int _width = 200;

    public int width { get { return _width; } }

    public NodeWidthAttribute(int w) {
        _width = w;
    }
}

//=========================================================================

/// <summary>
/// Lays out a variable list of choices on a node, starting at a base
/// height and spaced by a fixed interval.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class VariableChoiceNodeAttribute : System.Attribute
{
    /// <summary>
    /// Choices are placed at yBase + index * yInterval; the third choice with the defaults lands at
    /// 32 + 2 * 18 = 68.
    /// </summary>
    public float yBase = 32f;
    public float yInterval = 18f;
    public string listParameterName = "";

    public VariableChoiceNodeAttribute(string paramName, float yStart, float interval) {
        listParameterName = paramName;
        yBase = yStart;
        yInterval = interval;
    }
}
