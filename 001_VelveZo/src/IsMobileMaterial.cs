/*
 * On mobile or Switch builds, gives the assigned renderer, or a Renderer on this object if none is
 * assigned, the mobile material; other platforms keep theirs.
 */
using UnityEngine;

public class IsMobileMaterial : MonoBehaviour
{
	[SerializeField]
	private Material _mobileMaterial;

	[SerializeField]
	private Renderer render;

	private void Awake()
	{
		if (StaticScriptCommands.IsMobilePlatform() || StaticScriptCommands.IsSwitch())
		{
			if (render != null)
			{
				render.material = _mobileMaterial;
			}
			else
			{
				GetComponent<Renderer>().material = _mobileMaterial;
			}
		}
	}
}
