/*
 * Drives a shader float named _Intensity, plus optionally _Distance and a colour, across child
 * renderers, UI graphics and lights together. Awake collects the renderers and graphics whose
 * material has _Intensity, and every light. Setters push values to all collected targets, skipping
 * null or inactive ones, and skip the work when the value has not changed. With constantUpdate on,
 * LateUpdate re-pushes the intensity whenever it differs from the last pushed value. FadeIntensity
 * lerps the value over time through the same setter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using System.Collections;
using System.Collections.Generic;

public class GlowingObject : MonoBehaviour
{
	/// <summary>
	/// Starts far from any normal value so the first assignment is not skipped as unchanged.
	/// </summary>
	private float _intensity = -100;
	public float intensity
	{
		get { return _intensity; }
		// Non-forced, so assigning the current value does nothing.
		set { SetIntesity(value, false); }
	}

	public Color startingColor = Color.white;

	public float lightMultiplier = 1;

	private float _distance = 0;
	public float distance
	{
		get { return _distance; }
		set { SetDistance(value); }
	}
	
	private Color _color = Color.white;
	public Color color
	{
		get { return _color; }
		set { SetColor(value); }
	}
	
	/// <summary>
	/// Last intensity pushed by LateUpdate. Its start value of 1 differs from -100, so the first
	/// LateUpdate with constantUpdate on always pushes.
	/// </summary>
	float _internalIntensity = 1;
	public bool constantUpdate;
	
	List<Renderer> _renderers = new List<Renderer>();
	List<Material> _rendMats = new List<Material>();
	/// <summary>
	/// Serialized, so it can hold graphics assigned in the inspector. Awake appends the detected
	/// ones after them.
	/// </summary>
	[SerializeField] List<Graphic> _uiGraphics = new List<Graphic>();
	List<Material> _graphicMats = new List<Material>();
	List<Light> _lights = new List<Light>();
	
	void Awake()
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		Light[] lights = GetComponentsInChildren<Light>();
		Graphic[] uiGraphics = GetComponentsInChildren<Graphic>();
		
		// Renderer.material gives each renderer its own material instance, so changes made here
		// affect only this object's renderers.
		foreach(Renderer rend in renderers)
		{
			if(rend.material.HasProperty("_Intensity"))
			{
				_renderers.Add(rend);
				_rendMats.Add(rend.material);
			}
		}
		
		foreach(Graphic graphic in uiGraphics)
		{
			if(graphic.material.HasProperty("_Intensity"))
			{
				_uiGraphics.Add(graphic);
			}
		}

		// Caches materialForRendering per graphic, index-aligned with _uiGraphics. The intensity
		// and distance setters rely on this alignment.
		foreach(Graphic graphic in _uiGraphics)
		{
			_graphicMats.Add(graphic.materialForRendering);
		}
		
		foreach(Light light in lights)
		{
			_lights.Add(light);
		}
		
		SetColor(startingColor);
	}
	
	public void FadeIntensity(float target, float time)
	{
		StartCoroutine(_FadeIntensity(target, time));
	}
	
	IEnumerator _FadeIntensity(float target, float time)
	{
		float t = 0;
		float start = intensity;
		// t runs from 0 to 1 in steps of deltaTime/time. For example, time 0.5 at 60 fps moves
		// about 0.033 per frame, so the fade takes roughly 30 frames. A time at or below epsilon
		// finishes in one frame.
		while(t < 1)
		{
			if(time > Mathf.Epsilon)
				t = Mathf.MoveTowards(t, 1, Time.deltaTime/time);
			else t = 1;
			
			intensity = Mathf.Lerp(start, target, t);
			
			yield return null;
		}
	}
	
	void LateUpdate()
	{
		// Forcing the push reapplies the value even if SetIntesity would treat it as unchanged.
		if(constantUpdate && _intensity != _internalIntensity)
		{
			_internalIntensity = _intensity;
			SetIntesity(_intensity, true);
		}
	}
	
	public void UpdateSprite(Graphic graphic)
	{
		graphic.materialForRendering.SetFloat("_Intensity", _intensity);
	}
	
	void SetColor(Color col)
	{
		_color = col;
		
		for(int i = 0; i < _renderers.Count; i++)
		{
			// Inactive renderers and graphics keep their old colour until SetColor is called
			// again.
			if(_renderers[i] != null && _renderers[i].gameObject.activeInHierarchy)
				_renderers[i].material.color = col;
		}
		
		for(int i = 0; i < _lights.Count; i++)
		{
			if(_lights[i] != null)
				_lights[i].color = col;
		}
		
		for(int i = 0; i < _uiGraphics.Count; i++)
		{
			if(_uiGraphics[i] != null && _uiGraphics[i].gameObject.activeInHierarchy)
				_uiGraphics[i].color = col;
		}
	}
	
	public void SetIntesity(float intens, bool force)
	{
		// force bypasses the equality check, so the values are re-sent even when unchanged.
		if(_intensity == intens && !force)
			return;
		
		_intensity = intens;
		for(int i = 0; i < _renderers.Count; i++)
		{
			if(_renderers[i] != null && _renderers[i].gameObject.activeInHierarchy && _renderers[i].material.HasProperty("_Intensity"))
				_renderers[i].material.SetFloat("_Intensity", intens);
		}
		
		for(int i = 0; i < _lights.Count; i++)
		{
			if(_lights[i] != null)
				_lights[i].intensity = intens*lightMultiplier;
		}
		
		for(int i = 0; i < _uiGraphics.Count; i++)
		{
			if(_uiGraphics[i] != null && _uiGraphics[i].gameObject.activeInHierarchy)
			{
				// A graphic with no cached material, such as one added after Awake, is written
				// through materialForRendering directly. A null cache entry is refetched before it
				// is used.
				if(i < _graphicMats.Count)
				{
					if(_graphicMats[i] == null)
					{
						_graphicMats[i] = _uiGraphics[i].materialForRendering;
					}
					_graphicMats[i].SetFloat("_Intensity", intens);
				}
				else _uiGraphics[i].materialForRendering.SetFloat("_Intensity", intens);
			}
		}
	}
	
	public void SetDistance(float distance)
	{
		// Unlike SetIntesity there is no force option, so an equal distance is never re-sent.
		if(_distance == distance)
			return;
		_distance = distance;
		
		for(int i = 0; i < _renderers.Count; i++)
		{
			if(_renderers[i] != null && _renderers[i].gameObject.activeInHierarchy && _renderers[i].material.HasProperty("_Distance"))
				_renderers[i].material.SetFloat("_Distance", distance);
		}
		
		for(int i = 0; i < _uiGraphics.Count; i++)
		{
			if(_uiGraphics[i] != null && _uiGraphics[i].gameObject.activeInHierarchy)
			{
				if(i < _graphicMats.Count)
				{
					if(_graphicMats[i] == null)
					{
						_graphicMats[i] = _uiGraphics[i].materialForRendering;
					}
					_graphicMats[i].SetFloat("_Distance", distance);
				}
				else _uiGraphics[i].materialForRendering.SetFloat("_Distance", distance);
			}
		}
	}
	
	/// <summary>
	/// Touches only the tracked renderers, not UI graphics or lights, and has no change check.
	/// </summary>
	public void SetProperty(string propName, float amt)
	{
		foreach(Renderer rend in _renderers)
		{
			if(rend.material.HasProperty(propName))
				rend.material.SetFloat(propName, amt);
		}
	}
}
