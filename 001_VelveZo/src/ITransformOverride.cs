using UnityEngine;

/// <summary>
/// Lets a component draw its own transform GUI in the editor.
/// </summary>
public interface ITransformOverride
{
	void OnTransformGUI(Transform t);
}
