/*
 * Binds a public static method of StaticScriptCommands by name and builds one Parameter per method
 * argument. Where a ParameterClassTypeAttribute names the argument, the attribute chooses the
 * class; otherwise the default factory does. Init must run before parameters are read or Execute
 * is used. Execute collects the parameter values in order and invokes the method with no target,
 * returning whatever it returns.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[UnityEngine.Scripting.Preserve]
public class ScriptCommand
{
    private Dictionary<string, Parameter> _parameters = new Dictionary<string, Parameter>();
    private System.Reflection.MethodInfo _methodInfo;
    private System.Reflection.ParameterInfo[] _paramInfo;
    private IUnityObjectReference _objRef; //For referencing back for serialized object references
    public string methodName { get { return _methodInfo.Name; } }
    /// <summary>
    /// This counts the method's declared arguments, not the built parameters, which stay empty
    /// until Init.
    /// </summary>
    public int parameterCount { get { return _paramInfo.Length; } }
    public System.Type returnType { get { return _methodInfo.ReturnType; } }

    public ScriptCommand(string name, IUnityObjectReference objRef)
    {
        // The name is looked up only among the public static methods of StaticScriptCommands; an
        // unknown name leaves _methodInfo null and GetParameters below throws.
        _methodInfo = (typeof(StaticScriptCommands)).GetMethod(name);
        _objRef = objRef;
        _paramInfo = _methodInfo.GetParameters();
    }

    public void Init()
    {
        UpdateParameters();
    }

    /// <summary>
    /// The index follows the order of the dictionary's values, and Execute passes values by this
    /// index, so that order has to match the method's argument order. An index out of range throws.
    /// </summary>
    public Parameter GetParameter(int i)
    {
        List<Parameter> paramList = new List<Parameter>();
        paramList.AddRange(_parameters.Values);
        return paramList[i];
    }

    public Parameter GetParameter(string name)
    {
        if (_parameters.ContainsKey(name))
        {
            return _parameters[name];
        }
        return null;
    }

    public object Execute()
    {
        object[] parameters = new object[_parameters.Count];
        for (int i = 0; i < parameters.Length; i++)
        {
            parameters[i] = GetParameter(i).value;
        }
        return Execute(parameters);
    }

    private object Execute(object[] parameters)
    {
        return _methodInfo.Invoke(null, parameters);
    }

    public void UpdateMetaDataRef(ScriptThreadMetaData meta)
    {
        for(int i = 0; i < this.parameterCount; i++)
        {
            Parameter p = GetParameter(i);
            // Only MetaDataParameter instances, including subclasses, receive the thread's
            // metadata; other parameters are left as they are.
            if(p != null && typeof(MetaDataParameter).IsAssignableFrom(p.GetType()))
            {
                ((MetaDataParameter)p).metaData = meta;
            }
        }
    }

    private void UpdateParameters()
    {
        // Clearing first lets Init run again without duplicate-key errors from Add.
        _parameters.Clear();    //Always reset
        List<ParameterClassTypeAttribute> parameterTypes = this.GetAttributes<ParameterClassTypeAttribute>();

        foreach (ParameterInfo info in _paramInfo)
        {
            // An attribute whose paramName matches this argument selects the custom class; if
            // several match, Find takes the first.
            ParameterClassTypeAttribute att = parameterTypes.Find(attribute => attribute.paramName == info.Name);
            if (att != null)
            {
                Parameter p = Parameter.CreateCustomParameter(info, att);
                p.SetSerializableObjectReference(_objRef);
                _parameters.Add(info.Name, p);
            }
            else
            {
                Parameter p = Parameter.CreateDefaultParameter(info);
                p.SetSerializableObjectReference(_objRef);
                _parameters.Add(info.Name, p);
            }
        }

        //Assigns nice names
        List<ParamDisplayNameAttribute> displayAtts = GetAttributes<ParamDisplayNameAttribute>();
        // Attributes that name no existing parameter are ignored.
        foreach(ParamDisplayNameAttribute att in displayAtts)
        {
            Parameter p = GetParameter(att.paramName);
            if(p != null)
            {
                p.displayName = att.niceName;
            }
        }
    }

    public List<T> GetAttributes<T>() where T : System.Attribute
    {
        // Inherited attributes are included.
        Attribute[] attributes = (Attribute[])_methodInfo.GetCustomAttributes(typeof(T), true);
        List<T> attributeList = new List<T>();
        foreach(Attribute att in attributes)
        {
            attributeList.Add((T)att);
        }
        return attributeList;
    }

    public T GetAttribute<T>() where T : System.Attribute
    {
        List<T> attributes = GetAttributes<T>();
        if(attributes.Count > 0)
        {
            return attributes[0];
        }
        return null;
    }
}
