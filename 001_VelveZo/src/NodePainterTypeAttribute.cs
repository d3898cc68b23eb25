/*
 * An attribute that carries one type name string, set by its constructor and read through
 * typeName.
 */
using System;
using UnityEngine;

[System.AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class NodePainterTypeAttribute : Attribute
{
    private string _typeName = "EditorGraphNode";
    public string typeName { get { return _typeName; } }
    public NodePainterTypeAttribute(string type)
    {
        _typeName = type;
    }
}
