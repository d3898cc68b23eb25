/*
 * Marker for string fields holding a scene; has no members.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class SceneReferenceAttribute : PropertyAttribute
	{

	}
