/*
 * Switches a child camera between two culling masks, normal and ghost, and can also toggle lists
 * of image and post effects: SetToGhost turns them on and SetToNormal turns them off, skipping
 * null entries. Awake must find the camera before either call.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

	public class GhostMirror : MonoBehaviour
	{
		public LayerMask normalMask;
		public LayerMask ghostMask;

		public List<ImageEffectBase> imageEffectsToEnable = new List<ImageEffectBase>();
		public List<PostEffectsBase> postEffectsToEnable = new List<PostEffectsBase>();

		
		Camera _camera;

		// Use this for initialization
		void Awake ()
		{
			_camera = GetComponentInChildren<Camera>();
		}

		public void SetToNormal(bool includeEffects)
		{
			_camera.cullingMask = normalMask;

			// Passing false leaves the effects as they are, so only the visible layers change.
			if (includeEffects)
			{
				foreach(var v in postEffectsToEnable)
				{
					if (v != null)
					{
						v.enabled = false;
					}
				}
				foreach(var v in imageEffectsToEnable)
				{
					if (v != null)
					{
						v.enabled = false;
					}
				}
			}
		}
		public void SetToGhost(bool includeEffects)
		{
			_camera.cullingMask = ghostMask;
			
			if (includeEffects)
			{
				foreach(var v in postEffectsToEnable)
				{
					if (v != null)
					{
						v.enabled = true;
					}
				}
				foreach(var v in imageEffectsToEnable)
				{
					if (v != null)
					{
						v.enabled = true;
					}
				}
			}
		}
	}
