/*
 * Runs a three-stage tuning puzzle that links a ring of triangle markers and then reveals a
 * textured triangle. The inherited fill level _fillAmount drives OnFillUpdated, which lights the
 * current stage's triangles and plays the rising connecting sound. When the fill reaches 1,
 * OnPreFilled advances _count, moves the radio station to the next frequency and resets the fill;
 * after the third stage, OnFilled runs the one-time reveal. Each frame, LateUpdate stretches the
 * stage's link lines by the same fill and rebuilds a one-triangle mesh from three markers, with
 * UVs taken from a square computed in Start. FinishPortal and KillPortal set the finished and dead
 * looks directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SuperPortal : RadioTrigger
{
	/// <summary>
	/// Indexed by position: 0 to 8 form the ring that links join in order, 9 is where the
	/// first-stage links start and fills in stage zero, 10 fills in the last stage, and 0, 2 and 6
	/// are the corners of the drawn mesh, so at least 11 entries are needed.
	/// </summary>
	public List<TriangleEffect> triangles = new List<TriangleEffect>();

	public TriangleLink linkPrefab;
	/// <summary>
	/// Eighteen links made in Start: 0 to 8 run from triangle 9 to each ring triangle, and 9 to 17
	/// join neighbouring ring triangles, the last closing from 8 back to 0.
	/// </summary>
	private List<TriangleLink> _links = new List<TriangleLink>();

	public List<AudioClip>	connectingSounds = new List<AudioClip>();
	public List<AudioClip> 	connectedSounds = new List<AudioClip>();
	
	public Texture 			starryImage;
	public Renderer 		flash;
	public Material 		renderMat;
	public Light 			lightEffect;
	public RenderToMaterial starfield;
	public bool				CompleteSoundCut;
	
	private AudioSource 	_connectedSource;
	private AudioSource 	_connectingSource;
	
	/// <summary>
	/// Completed stages, from 0 to 3; picks which triangles, links, sound and frequency the current
	/// fill applies to.
	/// </summary>
	private int 			_count;
	private Mesh 			_triangleMesh;

	/// <summary>
	/// World-space XY square around triangles 0, 2 and 6 with a one-unit margin, fixed in Start;
	/// LateUpdate maps corner positions into it to get UVs.
	/// </summary>
	private Rect			_uvBounds;

	public List<float>		frequencies;

	bool isFilled => _count >= 3;

	private void Start ()
	{
		_triangleMesh 		= new Mesh();
		flash.enabled = false;

		// Links sit at this object's origin only as a starting point; UpdateLinkPositioning places
		// their parts in world space.
		for (int i = 0; i < 9+9; i++)
		{
			_links.Add(Instantiate(linkPrefab));
			_links[i].transform.parent = transform;
			_links[i].transform.localPosition = Vector3.zero;
		}

		GetComponent<MeshFilter>().mesh = _triangleMesh;

		float minX = Mathf.Min(
			triangles[0].transform.position.x,
			triangles[2].transform.position.x,
			triangles[6].transform.position.x) - 1;

		float maxX = Mathf.Max(
			triangles[0].transform.position.x,
			triangles[2].transform.position.x,
			triangles[6].transform.position.x) + 1;
			
		float minY = Mathf.Min(
			triangles[0].transform.position.y,
			triangles[2].transform.position.y,
			triangles[6].transform.position.y) - 1;

		float maxY = Mathf.Max(
			triangles[0].transform.position.y,
			triangles[2].transform.position.y,
			triangles[6].transform.position.y) + 1;

		_uvBounds = new Rect(minX, minY, maxX-minX, maxY - minY);
		
		_uvBounds.ShrinkTowardsCenter(new Vector2(_uvBounds.width-_uvBounds.height, 0));

		// These two branches square the rectangle by growing the shorter side equally at both
		// ends, keeping its centre: width 6 and height 4 move y down by 1 and make height 6, so u
		// and v share one scale.
		if (_uvBounds.width > _uvBounds.height) {
			var diff = _uvBounds.width - _uvBounds.height;
			_uvBounds.y -= diff/2f;
			_uvBounds.height += diff;
		}
        if (_uvBounds.width < _uvBounds.height) {
			var diff = _uvBounds.height - _uvBounds.width;
			_uvBounds.x -= diff/2f;
			_uvBounds.width += diff;
		}

		GetComponent<Renderer>().enabled = false;
		// RadioStation is not among the RequireComponent types, so the object must already have
		// one; frequencies needs an entry for each of the three stages, since OnPreFilled reads
		// indices 1 and 2.
		GetComponent<RadioStation>().frequencyFM = frequencies[0];
		
		_connectedSource = MasterVolumeManager.main.AttachAudioSource(gameObject, MasterVolumeManager.main.masterSfxMixer);
		_connectingSource = MasterVolumeManager.main.AttachAudioSource(gameObject, MasterVolumeManager.main.masterSfxMixer);
		
		foreach (TriangleEffect triangle in triangles)
		{
			triangle.UpdateFill(0);
		}
		
		// When the inherited conditionsMet is false, the portal skips the puzzle and starts in its
		// completed look, fed from the starfield.
		if (!conditionsMet) {
			FinishPortal();
			RenderFromStarfield();
		}
	}

	private void LateUpdate ()
	{
		if (triangles.Count < 3)
			return;

		if (_count == 1)
		{
			// Stage-one links grow over the first half of the fill and stay full once triangle 1
			// is full: _fillAmount 0.25 gives length 0.5, and 0.5 or more gives 1, while the ring
			// triangles only begin at 0.5, because 2·0.25−1 is negative.
			var fillAmt = (triangles[1].isFull ? 1 : _fillAmount*2);
			_links[ 0].UpdateLinkPositioning(triangles[9].transform.position, triangles[1].transform.position, Mathf.Clamp01(fillAmt));
			_links[ 1].UpdateLinkPositioning(triangles[9].transform.position, triangles[2].transform.position, Mathf.Clamp01(fillAmt));
			_links[ 2].UpdateLinkPositioning(triangles[9].transform.position, triangles[3].transform.position, Mathf.Clamp01(fillAmt));
			_links[ 3].UpdateLinkPositioning(triangles[9].transform.position, triangles[4].transform.position, Mathf.Clamp01(fillAmt));
			_links[ 4].UpdateLinkPositioning(triangles[9].transform.position, triangles[5].transform.position, Mathf.Clamp01(fillAmt));
			_links[ 5].UpdateLinkPositioning(triangles[9].transform.position, triangles[6].transform.position, Mathf.Clamp01(fillAmt));
			_links[ 6].UpdateLinkPositioning(triangles[9].transform.position, triangles[7].transform.position, Mathf.Clamp01(fillAmt));
			_links[ 7].UpdateLinkPositioning(triangles[9].transform.position, triangles[8].transform.position, Mathf.Clamp01(fillAmt));
			_links[ 8].UpdateLinkPositioning(triangles[9].transform.position, triangles[0].transform.position, Mathf.Clamp01(fillAmt));
		}

		if (_count == 2)
		{
			// Stage two does the same for the ring links, keyed on triangle 10 being full.
			var fillAmt = (triangles[10].isFull ? 1 : _fillAmount*2);
			_links[ 9].UpdateLinkPositioning(triangles[0].transform.position, triangles[1].transform.position, Mathf.Clamp01(fillAmt));
			_links[10].UpdateLinkPositioning(triangles[1].transform.position, triangles[2].transform.position, Mathf.Clamp01(fillAmt));
			_links[11].UpdateLinkPositioning(triangles[2].transform.position, triangles[3].transform.position, Mathf.Clamp01(fillAmt));
			_links[12].UpdateLinkPositioning(triangles[3].transform.position, triangles[4].transform.position, Mathf.Clamp01(fillAmt));
			_links[13].UpdateLinkPositioning(triangles[4].transform.position, triangles[5].transform.position, Mathf.Clamp01(fillAmt));
			_links[14].UpdateLinkPositioning(triangles[5].transform.position, triangles[6].transform.position, Mathf.Clamp01(fillAmt));
			_links[15].UpdateLinkPositioning(triangles[6].transform.position, triangles[7].transform.position, Mathf.Clamp01(fillAmt));
			_links[16].UpdateLinkPositioning(triangles[7].transform.position, triangles[8].transform.position, Mathf.Clamp01(fillAmt));
			_links[17].UpdateLinkPositioning(triangles[8].transform.position, triangles[0].transform.position, Mathf.Clamp01(fillAmt));
		}

		// Vertices are in this object's local space because the mesh is drawn with its transform;
		// the flash sits at their centroid.
		var ver1 = transform.InverseTransformPoint(triangles[0].transform.position);
		var ver2 = transform.InverseTransformPoint(triangles[2].transform.position);
		var ver3 = transform.InverseTransformPoint(triangles[6].transform.position);

		flash.transform.localPosition = (ver1 + ver2 + ver3)/3;

		// UVs use world x and y against the square from Start; InverseLerp clamps, so a corner
		// that has moved outside the square gets 0 or 1 on that axis.
		Vector2 uv1 = new Vector2(Mathf.InverseLerp(_uvBounds.xMin, _uvBounds.xMax, triangles[0].transform.position.x), Mathf.InverseLerp(_uvBounds.yMin, _uvBounds.yMax, triangles[0].transform.position.y));
		Vector2 uv2 = new Vector2(Mathf.InverseLerp(_uvBounds.xMin, _uvBounds.xMax, triangles[2].transform.position.x), Mathf.InverseLerp(_uvBounds.yMin, _uvBounds.yMax, triangles[2].transform.position.y));
		Vector2 uv3 = new Vector2(Mathf.InverseLerp(_uvBounds.xMin, _uvBounds.xMax, triangles[6].transform.position.x), Mathf.InverseLerp(_uvBounds.yMin, _uvBounds.yMax, triangles[6].transform.position.y));
		
		// Vertices are assigned before triangles because Unity rejects triangle indices past the
		// current vertex count, which is zero on the first frame.
		_triangleMesh.vertices = new []{ ver1, ver2, ver3 };
		_triangleMesh.triangles = new [] { 0, 1, 2 };
		_triangleMesh.uv = new [] { uv1, uv2, uv3 };

		GetComponent<MeshFilter>().mesh = _triangleMesh;
	}

	void OnPreFilled ()
	{
		if (_count < 3)
		{
			triangles[9].UpdateFill(1f);
			// connectedSounds needs three clips, one per stage, indexed by _count before it
			// increments.
			_connectedSource.PlayOneShot(connectedSounds[_count], 0.3f);
		
			_count++;
	
			if (_count < 3)
			{
				GetComponent<RadioStation>().frequencyFM = frequencies[_count];
				
				// Resetting the fill makes the player tune the next frequency from zero;
				// OnFillUpdated, which called this, then carries on with the new _count and a fill
				// of 0.
				_fillAmount = 0;
				
				_links[0].EnableLine(true);
				_links[1].EnableLine(true);
				_links[2].EnableLine(true);
				_links[3].EnableLine(true);
				_links[4].EnableLine(true);
				_links[5].EnableLine(true);
				_links[6].EnableLine(true);
				_links[7].EnableLine(true);
				_links[8].EnableLine(true);

				// True only on reaching stage two: the ring triangles are forced full, the
				// first-stage links gain their particles, and the ring links switch their lines
				// on.
				if (_count > 1)
				{
					triangles[0].UpdateFill(1f);
					triangles[1].UpdateFill(1f);
					triangles[2].UpdateFill(1f);
					triangles[3].UpdateFill(1f);
					triangles[4].UpdateFill(1f);
					triangles[5].UpdateFill(1f);
					triangles[6].UpdateFill(1f);
					triangles[7].UpdateFill(1f);
					triangles[8].UpdateFill(1f);

					_links[0].EnableAll(true);
					_links[1].EnableAll(true);
					_links[2].EnableAll(true);
					_links[3].EnableAll(true);
					_links[4].EnableAll(true);
					_links[5].EnableAll(true);
					_links[6].EnableAll(true);
					_links[7].EnableAll(true);
					_links[8].EnableAll(true);
									
					_links[9].EnableLine(true);
					_links[10].EnableLine(true);
					_links[11].EnableLine(true);
					_links[12].EnableLine(true);
					_links[13].EnableLine(true);
					_links[14].EnableLine(true);
					_links[15].EnableLine(true);
					_links[16].EnableLine(true);
					_links[17].EnableLine(true);
				}
			}
			else
			{
				triangles[10].UpdateFill(1f);

				// Frequency goes to 0 after the last stage, and OnFilled then runs the reveal.
				GetComponent<RadioStation>().frequencyFM = 0;
				
				OnFilled();
			}
		
		}

		Debug.Log(_count);
	}

	void OnEmptied ()
	{
		
	}

	
	private bool fireEndingOnce = false;
	protected override void OnFillUpdated (float newFillAmount)
	{
		if (triangles.Count < 3)
			return;
		
		// OnPreFilled runs before the block below and can reset _fillAmount to 0, so after the
		// first stage the same call goes on with _count 1 and sets triangles 0 to 8 to 2·0−1 = −1,
		// their base colour.
		if (_fillAmount >= 1f)
			OnPreFilled();
		else if (_fillAmount <= 0f)
			OnEmptied();

		if (_fillAmount < 1f)
		{
			

			if (_count == 0)
			{
				triangles[9].UpdateFill(_fillAmount);
			}
			else if (_count < 2)
			{
				triangles[0].UpdateFill(_fillAmount*2-1);
				triangles[1].UpdateFill(_fillAmount*2-1);
				triangles[2].UpdateFill(_fillAmount*2-1);
				triangles[3].UpdateFill(_fillAmount*2-1);
				triangles[4].UpdateFill(_fillAmount*2-1);
				triangles[5].UpdateFill(_fillAmount*2-1);
				triangles[6].UpdateFill(_fillAmount*2-1);
				triangles[7].UpdateFill(_fillAmount*2-1);
				triangles[8].UpdateFill(_fillAmount*2-1);
			}
			else if (_count < 3)
			{
				triangles[10].UpdateFill(_fillAmount*2-1);
			}
			
			UpdateFillSounds();
			
		}

	}

	void UpdateFillSounds ()
	{
		// The _count check comes first, so connectingSounds[_count] is only read when in range;
		// the clip restarts when it has stopped or belongs to another stage.
		if (_count >= connectingSounds.Count || !_connectingSource.isPlaying || _connectingSource.clip != connectingSounds[_count])
		{
			if (_count < connectingSounds.Count)
			{
				_connectingSource.clip = connectingSounds[_count];
				_connectingSource.Play();
			}
		}

		if (_count == 0)
		{
			// In stage zero the volume ramps with the fill, reaching full at a fill of 0.25.
			_connectingSource.volume = Mathf.Clamp01(_fillAmount*4f);
		}

		if (_count < 3)
		{
			// Pitch rises by 0.2 per stage and by up to 0.2 within one: stage 0 at fill 0.5 gives
			// 0.9, and stage 2 near a full fill gives almost 1.4.
			_connectingSource.pitch = (0.8f + _count*0.2f) + _fillAmount*0.2f;
		}

		if (_count == 3)
		{
			if (CompleteSoundCut) {
				// Each call lowers the volume by deltaTime/6, so from full it needs six seconds'
				// worth of calls to fall silent, or four when CompleteSoundCut is false.
				_connectingSource.volume = Mathf.MoveTowards(_connectingSource.volume, 0, Time.deltaTime / 6f);
				return;
			}
			_connectingSource.volume = Mathf.MoveTowards(_connectingSource.volume, 0, Time.deltaTime / 4f);

		}
	}

	protected override void OnFilled ()
	{
		// fireEndingOnce lets the reveal run only once, however often OnFilled is reached.
		if (!fireEndingOnce) {
			fireEndingOnce = true;
			Debug.Log("Trying this");
			flash.enabled = true;
			GetComponent<Renderer>().enabled = true;
			GetComponent<Animator>().CrossFade("SuperPortalFlash", 0);
			StartCoroutine(StaticScriptCommands.ColorCorrect(0.15f, 0, 0, 5));
			StartCoroutine(AnimateAlpha(2));
			// _count − 1 is the last completed stage, which is 2 when reached from OnPreFilled,
			// giving the last connected clip at volume 0.5.
			_connectedSource.clip = connectedSounds[_count - 1];
			if (_count == 1)
			{
				_connectedSource.volume = 0.2f;
			}
			else
			{
				_connectedSource.volume = 0.5f;
			}
			_connectedSource.Play();
			_connectingSource.Fade(0, 5);
			_connectedSource.Fade(0, 5);
        
			foreach (var t in _links)
			{
				StartCoroutine(t.Animate());
			}

			if (Camera.main.GetComponent<Animator>() != null) {
				Camera.main.GetComponent<Animator>().SetLayerWeight(1, 1);
				Camera.main.GetComponent<Animator>().CrossFade("Empty", 1, 1);
			}
        
			TriggerUsed(TriggerState.Entered);
        }
	}
	public void FinishPortal() {
		// Setting _count to 3 first leaves OnPreFilled nothing to do if SetFillAmount leads to a
		// fill callback, and LateUpdate then stops moving links and only rebuilds the mesh.
		_count = 3;
		foreach (var t in triangles)
		{
			t.UpdateFill(1f);
		}
		SetFillAmount(1f);
		foreach (var l in _links)
		{
			l.EnableLine(true);
		}
		GetComponent<Renderer>().enabled = true;
	}

	void SwitchToRender() {
		GetComponent<Renderer>().material = renderMat;
	}

	void RenderFromStarfield() {
		starfield.SetDestinationMaterial();
	}

	/// <summary>
	/// Hides the triangles and leaves their links as plain black lines.
	/// </summary>
	public void KillPortal() {
		RenderFromStarfield();
		foreach (var t in triangles)
		{
			t.gameObject.SetActive(false);
		}
		foreach (var l in _links)
		{
			// EnableAll(false) also hides the line, so EnableLine(true) must follow it for the
			// line to stay visible.
			l.EnableAll(false);
			l.EnableLine(true);
			l.SetDead();
		}
	}

	IEnumerator AnimateAlpha (float time)
	{
		Renderer rend = GetComponent<Renderer>();
		rend.enabled = true;

		float t = 0;

		while (t < 1)
		{
			t = Mathf.MoveTowards(t, 1, Time.deltaTime / time);
			rend.material.color = Color.Lerp(new Color(1,1,1,0), Color.white, t);
			// t reaches 1 after time seconds; the eased value is the back-out curve, 0 at t 0 and
			// 1 at t 1 but above 1 in between (about 1.09 at t 0.5), and LerpUnclamped lets
			// intensity overshoot from 1 to about 2.09 before it settles at 2.
			rend.material.SetFloat("_Intensity", Mathf.LerpUnclamped(1f, 2f, (t - 1f) * (t - 1f) * (2.70158f * (t - 1f) + 1.70158f) + 1f));
			yield return null;
		}
	}
}
