/*
 * Renders the attached camera into a square render texture and puts that texture on the
 * destination renderer's material, either as the main texture or under textureShaderTag. Each
 * Update turns the camera on only while the destination is active, enabled and visible.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class RenderToMaterial : MonoBehaviour
{
	public Renderer destination;

    public string textureShaderTag = "";

	public bool setOnStart = true;

	[Range(2,4096)]
	public int size = 1024;             // resolution of the render texture
    Camera _camera;
    RenderTexture _rendTex;

    public bool MobileHighQuality;

    // Use this for initialization
    void Awake () {
		_camera = GetComponent<Camera>();
        // The texture is built in Awake, so changing size afterwards has no effect. It has a
        // 24-bit depth buffer.
        _rendTex = new RenderTexture(size, size, 24, RenderTextureFormat.ARGB32);
        _rendTex.name = "RenderTex_" + gameObject.name;
	    _camera.targetTexture = _rendTex;
	}
	
	void Start () {
		if (setOnStart) {
			SetDestinationMaterial();	
		}
        
	}

	public void SetDestinationMaterial() {
		if (destination != null) {
            destination.gameObject.SetActive(true);
            // An empty tag means mainTexture; any other tag names the shader texture property.
            // Reading .material gives this renderer its own material instance.
            if (textureShaderTag == "") {
                destination.material.mainTexture = _rendTex;
            }
            else
            {
                destination.material.SetTexture(textureShaderTag, _rendTex);
            }
		}
        
		if (destination == null) {
			Debug.LogWarning("'destination' not set on RenderToMaterial!");
		}
	}

    void Update() {
        // The camera stops rendering whenever the destination could not show its output.
        _camera.enabled = destination != null && destination.gameObject.activeInHierarchy && destination.enabled && destination.isVisible;
    }
}
