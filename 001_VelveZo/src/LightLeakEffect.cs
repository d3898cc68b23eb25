/*
 * Feeds a leak texture, intensity, add value and a camera-position offset to the effect material,
 * then blits each rendered frame through it.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
public class LightLeakEffect : ImageEffectBase
{
	public Texture leakImage;
	public float intensity = 1f;
	public float add;
	
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		material.SetTexture("_LeakTex", leakImage);
		material.SetFloat("_Intensity", intensity);
		material.SetFloat("_Add", add);
		// Sum of the main camera's x, y and z.
		material.SetFloat ("_Offset", Camera.main.transform.position.x + Camera.main.transform.position.y + Camera.main.transform.position.z);
		Graphics.Blit(source, destination, material);
	}

}
