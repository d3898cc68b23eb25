using UnityEngine;
using System;

/// <summary>
/// Marks a string field as holding a character ID from the CharacterDatabase.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class CharacterReferenceAttribute : PropertyAttribute
{
}
