/*
 * Fades a renderer's white material from transparent to opaque with the fill; a fill of 0.5 gives
 * half alpha.
 */
using UnityEngine;

public class TunableActor : RadioTrigger
{
	public Renderer posessionRender;

	protected override void OnFillUpdated (float newFillAmount)
	{
		posessionRender.material.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), newFillAmount);
	}


}
