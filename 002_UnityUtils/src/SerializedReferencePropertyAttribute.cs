/*
 * Declares attributes for serialized-reference fields: one marks fields, one marks classes to
 * exclude, and a third carries display settings for types, interfaces, enums or fields.
 */
using UnityEngine;

[System.AttributeUsageAttribute(System.AttributeTargets.Field)]
public class SerializedReferencePropertyAttribute : PropertyAttribute { }

[System.AttributeUsageAttribute(System.AttributeTargets.Class)]
public class SerializedReferencePropertyExcludeAttribute : PropertyAttribute { }

/// <summary>
/// Inherited = true makes settings placed on a base class visible on its subclasses when attributes
/// are read with inheritance.
/// </summary>
[System.AttributeUsageAttribute(System.AttributeTargets.Class | System.AttributeTargets.Interface | System.AttributeTargets.Enum
      | System.AttributeTargets.Field,
      Inherited = true)]
public class SerializedReferencePropertyParamsAttribute : PropertyAttribute
{
    public string menuName = "";
    public bool showType;
    public bool showLabel = true;
    public bool showPropertyLabel = true;
    public bool nullable = true;
    public float unityLabelWidth;
    public string selectorTitle;
    public System.Type defaultTypeIfEmpty;
}
