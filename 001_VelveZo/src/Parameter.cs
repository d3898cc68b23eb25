/*
 * Wraps one named value of a script command argument and converts between it and a dictionary.
 * CreateDefaultParameter picks a subclass from the CLR type of the value, while
 * CreateCustomParameter builds, through reflection, a subclass named by an attribute. ToDict
 * stores the name, the value, the parameter's own class and the assembly-qualified value type. The
 * dictionary overload of CreateDefaultParameter reads that value type back to pick the subclass,
 * then loads the value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System;
using System.Linq;

[UnityEngine.Scripting.Preserve]
public class Parameter
{
    protected string _name = "";
    protected object _value;
    protected IUnityObjectReference _objectRef; //For referencing back for serialized object references

    public string displayName = "";

    public string name { get { return _name; } }
    /// <summary>
    /// The setter drops any value whose type is not assignable to rawValueType; SetValueFromScript
    /// below skips that check.
    /// </summary>
    public virtual object value { get { return _value; } set { if (this.rawValueType.IsAssignableFrom(value.GetType())) { _value = value; } } }
    
    public void SetValueFromScript(object value) { _value = value; }
    
    public virtual int height { get { return 18; } }
    /// <summary>
    /// The base class accepts any type; subclasses narrow it, which also drives the setter check
    /// and the saved valueType.
    /// </summary>
    public virtual System.Type rawValueType { get { return typeof(object); } }

    public Parameter(string paramName, object def = null)
    {
        _name = paramName;
        this.displayName = StringExtensions.Nicify(paramName);
        // A null default leaves _value null.
        if(def != null)
        {
            _value = def;
        }
    }

    public void SetName(string newName)
    {
        _name = newName;
    }

    public void SetSerializableObjectReference(IUnityObjectReference _ref)
    {
        _objectRef = _ref;
    }

    public static Parameter CreateDefaultParameter(ParameterInfo info)
    {
        return CreateDefaultParameter(info.Name, info.ParameterType, info.DefaultValue);
    }

    public static Parameter CreateDefaultParameter(Dictionary<string, object> data)
    {
        Type _paramType = Type.GetType((string)data["valueType"]);
        Parameter _default = CreateDefaultParameter((string)data["name"], _paramType);
        // The value is loaded directly through LoadValueFromDict, so errors there reach the
        // caller, unlike in LoadFromDict, which only logs them.
        _default.LoadValueFromDict(data);

        return _default;
    }

    public static Parameter CreateDefaultParameter(string pName, System.Type paramType)
    {
        // DBNull.Value means no default, matching what ParameterInfo.DefaultValue reports for an
        // argument without one; each branch then falls back to its zero value, such as 0 for int
        // or "" for string.
        return CreateDefaultParameter(pName, paramType, DBNull.Value);
    }

    public static Parameter CreateDefaultParameter(string pName, System.Type paramType, System.Object def)
    {
        // Branches are tested in order, so a type matching several takes the first branch it
        // matches.
        if (paramType == typeof(int)) //Integer
        {
            return new IntegerParameter(pName, (def == DBNull.Value) ? 0 : ((int)def));
        }
        else if (paramType == typeof(float)) // Number
        {
            return new NumberParameter(pName, (def == DBNull.Value) ? 0 : ((float)def));
        }
        else if (paramType == typeof(string)) // String
        {
            return new StringParameter(pName, (def == DBNull.Value) ? "" : (string)def);
        }
        else if (paramType == typeof(bool)) // Boolean
        {
            return new BooleanParameter(pName, (def == DBNull.Value) ? false : (bool)def);
        }
        else if (typeof(UnityEngine.Object).IsAssignableFrom(paramType)) // UnityObject
        {
            return new UnityObjectParameter(pName, (def == DBNull.Value) ? null : (UnityEngine.Object)def, paramType);
        }
        else if (typeof(IList).IsAssignableFrom(paramType)) // List
        {
            // List parameters ignore any default and start with a null value.
            return new ListParameter(pName, null, ListElementType(paramType));
        }
        else if (typeof(Enum).IsAssignableFrom(paramType)) // Enum
        {
            return new EnumParameter(pName, (def == DBNull.Value) ? null : (Enum)def, paramType);
        }
        else if (typeof(ScriptThreadMetaData).IsAssignableFrom(paramType))
        {
            return new MetaDataParameter(pName );
        }
        else //Unsupported
        {
            // Any other type is wrapped together with its default, unchanged.
            return new UnsupportedParameter(pName, def);
        }
    }

    /// <summary>
    /// An array takes its element type, any other list its first generic argument.
    /// </summary>
    private static System.Type ListElementType(System.Type listType)
    {
        // For example, int[] gives int and List<string> gives string.
        return listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
    }

    //Custom parameters--------------------------------------------------
    public static Parameter CreateCustomParameter(ParameterInfo info, ParameterClassTypeAttribute parameterClassTypeAtt)
    {
        return CreateCustomParameter(info.Name, info.ParameterType, parameterClassTypeAtt.parameterClassType, info.DefaultValue, parameterClassTypeAtt.constructorParams);
    }

    public static Parameter CreateCustomParameter(string pName, System.Type paramType, System.Type parameterClassType, System.Object def, System.Object[] ctorParams)
    {
        object param = null;
        // Each branch passes the constructor arguments its parameter class is built with; a class
        // not derived from Parameter gives null.
        if (typeof(ListParameter).IsAssignableFrom(parameterClassType)) // List
        {
            param = Activator.CreateInstance(parameterClassType, pName, null, ListElementType(paramType));
        }
        else if (typeof(UnityObjectParameter).IsAssignableFrom(parameterClassType)) // UnityObject
        {
            param = Activator.CreateInstance(parameterClassType, pName, (def == DBNull.Value) ? null : def, paramType);
        }
        else if (typeof(Parameter).IsAssignableFrom(parameterClassType))
        {
            List<object> newParams = new List<object>();
            newParams.Add(pName);
            // The arguments are the name, then the zero value of a value type or null, then the
            // attribute's extra arguments. For example, float with extras {0f, 1f} calls the
            // constructor with (name, 0f, 0f, 1f); the declared default is not passed here.
            newParams.Add(paramType.IsValueType ? Activator.CreateInstance(paramType) : null);
            newParams.AddRange(ctorParams);
            param = Activator.CreateInstance(parameterClassType, newParams.ToArray());
        }

        if (param != null)
        {
            return (Parameter)param;
        }
        return null;
    }

    public virtual Dictionary<string, object> ToDict()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();

        dict.Add("name", _name);
        dict.Add("value", _value);

        dict.Add("paramType", this.GetType().ToString());
        // The assembly-qualified name, so CreateDefaultParameter finds types of any assembly.
        dict.Add("valueType", this.rawValueType.AssemblyQualifiedName);

        return dict;
    }

    public void LoadFromDict(Dictionary<string, object> data)
    {
        // The name is read outside the try, so a missing name key throws to the caller. Value
        // errors only log a warning and keep the previous value.
        this._name = (string)data["name"];
        try
        {
            LoadValueFromDict(data);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Value for parameter '" + _name + "' could not be loaded from JSON file.\n\n" + e.Message + "\n\n" + e.StackTrace);
        }
    }
    
    protected virtual void LoadValueFromDict(Dictionary<string, object> data)
    {
        // Overrides can convert the stored value back to their own type.
        this._value = data["value"];
    }
}
