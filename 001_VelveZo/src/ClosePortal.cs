/*
 * Drives a three-point portal puzzle tuned by radio. Each time the inherited fill reaches 1 while
 * _deadCount is below 3, OnPreFilled marks the next triangle full, moves the station to the next
 * entry in frequencies, and plays that stage's sound, animation, script and explosion. LateUpdate
 * rebuilds a one-triangle mesh between the three triangle points every frame and stretches the
 * TriangleLink lines as they fill. OnFillUpdated drives the glow orbs, the shaking and the rising
 * connecting sound. OnFilled runs the completion effects once, guarded by _completed, and reStart
 * clears that guard, reruns Start and fires it again.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ClosePortal : RadioTrigger
{
	public List<TriangleEffect> triangles = new List<TriangleEffect>();
	/// <summary>
	/// One link per triangle, created by Start. Link 0 joins triangles 0 and 1, link 1 joins 1 and
	/// 2, and link 2 joins 0 and 2.
	/// </summary>
	List<TriangleLink> _links = new List<TriangleLink>();
	public TriangleLink linkPrefab;
	public List<AudioClip> connectingSounds = new List<AudioClip>();
	public List<AudioClip> connectedSounds = new List<AudioClip>();
	public Texture starryImage;

	public List<SpriteRenderer> glowOrbs = new List<SpriteRenderer>();
	public List<Script> trisTriggers = new List<Script>();

	public List<GameObject> explodeTris = new List<GameObject>();

	public Renderer flash;
	public Material renderMat;
	public Light lightEffect;
	public RenderToMaterial starfield;
	public bool CompleteSoundCut;

	AudioSource _connectedSource;
	AudioSource _connectingSource;

	/// <summary>
	/// Set to 3 by FinishPortal and lowered one step at a time by OnEmptied. OnFilled also uses it
	/// as an index into connectingSounds.
	/// </summary>
	int _count;
	bool _started;
	private bool didShake = false;

	bool isFilled
	{
		get
		{
			return _count >= 3;
		}
	}

	Mesh _triangleMesh;
	/// <summary>
	/// A square area in world x/y, padded around the first three triangles, that LateUpdate maps
	/// onto 0-1 texture coordinates.
	/// </summary>
	Rect _uvBounds;

	/// <summary>
	/// Station frequency for each stage, indexed by _deadCount and by _count in OnEmptied, so it
	/// needs at least three entries.
	/// </summary>
	public List<float> frequencies;
	/// <summary>
	/// Number of triangles completed through OnPreFilled. Values 0 to 2 select the active triangle,
	/// orb and sound, and at 3 OnFillUpdated stops reacting.
	/// </summary>
	int _deadCount;

	/// <summary>
	/// Clearing _completed first is what lets OnFilled run its effects again. Start also zeroes the
	/// fill and replaces the mesh.
	/// </summary>
	public void reStart()
	{
		_completed = false;
		Start();
		OnFilled();
	}


	void Start()
	{
		_fillAmount = 0;
		_triangleMesh = new Mesh();
		flash.enabled = false;

		// set up triangle links
		for (int i = _links.Count; i < triangles.Count; i++)
		{
			// The loop starts from the existing link count, so a second Start, as from reStart,
			// adds no duplicate links.
			_links.Add(Instantiate(linkPrefab));
			_links[i].transform.parent = transform;
			_links[i].transform.localPosition = Vector3.zero;

			// override start end width
			_links[i].line.startWidth = 0.07f;
			_links[i].line.endWidth = 0.07f;

			_links[i].maxPulseSize = 3.0f;
		}

		// load a mesh onto its own meshfilter
		GetComponent<MeshFilter>().mesh = _triangleMesh;

		// work out texture coordinates
		float xMin = Mathf.Min(triangles[0].transform.position.x, triangles[1].transform.position.x, triangles[2].transform.position.x) - 1f;
		float xMax = Mathf.Max(triangles[0].transform.position.x, triangles[1].transform.position.x, triangles[2].transform.position.x) + 1f;
		float yMin = Mathf.Min(triangles[0].transform.position.y, triangles[1].transform.position.y, triangles[2].transform.position.y) - 1f;
		float yMax = Mathf.Max(triangles[0].transform.position.y, triangles[1].transform.position.y, triangles[2].transform.position.y) + 1f;

		_uvBounds = new Rect(xMin, yMin, xMax - xMin, yMax - yMin);

		_uvBounds.ShrinkTowardsCenter(new Vector2(_uvBounds.width - _uvBounds.height, 0));

		// Grows the shorter side evenly on both ends so the bounds become square and the texture
		// isn't stretched. For example, width 6 and height 4 give diff 2, so y moves down 1 and
		// height becomes 6.
		if (_uvBounds.width > _uvBounds.height)
		{
			float diff = _uvBounds.width - _uvBounds.height;
			_uvBounds.y -= diff / 2;
			_uvBounds.height += diff;
		}

		if (_uvBounds.width < _uvBounds.height)
		{
			float diff = _uvBounds.height - _uvBounds.width;
			_uvBounds.x -= diff / 2;
			_uvBounds.width += diff;
		}

		// set the renderer to disabled
		GetComponent<Renderer>().enabled = false;

		// set the frequency
		GetComponent<RadioStation>().frequencyFM = frequencies[0];

		// set up audio stuff
		if (_connectedSource == null)
		{
			// The null check keeps reStart from attaching a second pair of sources.
			_connectedSource = MasterVolumeManager.main.AttachAudioSource(gameObject, MasterVolumeManager.main.masterSfxMixer);
			_connectingSource = MasterVolumeManager.main.AttachAudioSource(gameObject, MasterVolumeManager.main.masterSfxMixer);
		}

		// set all the orbs to be off
		glowOrbs[0].material.SetFloat("_Intensity", 0);
		glowOrbs[1].material.SetFloat("_Intensity", 0);
		glowOrbs[2].material.SetFloat("_Intensity", 0);

		// check to see if the triangles are already up or not
		if (!conditionsMet)
		{
			// this triangle is completed
			FinishPortal();

			// use starry bg
			RenderFromStarfield();

			SetUpDeadPortal();
		}
	}

	/// <summary>
	/// Needs at least three triangles, because everything below reads indices 0 to 2.
	/// </summary>
	void LateUpdate()
	{
		if (triangles.Count < 3)
		{
			return;
		}

		if (triangles[0].isFull)
		{
			// A growing line reaches full length at half fill: _fillAmount 0.3 gives 0.6, and
			// anything from 0.5 up clamps to 1. Once the far triangle is full, the line stays at
			// 1.
			float percent1 = triangles[1].isFull ? 1 : _fillAmount * 2;
			_links[0].UpdateLinkPositioning(triangles[0].transform.position, triangles[1].transform.position, Mathf.Clamp01(percent1));
		}

		if (triangles[1].isFull)
		{
			float percent2 = triangles[2].isFull ? 1 : _fillAmount * 2;
			_links[1].UpdateLinkPositioning(triangles[1].transform.position, triangles[2].transform.position, Mathf.Clamp01(percent2));
			// Both remaining lines grow together once triangle 1 is full, closing the shape toward
			// triangle 2.
			_links[2].UpdateLinkPositioning(triangles[0].transform.position, triangles[2].transform.position, Mathf.Clamp01(percent2));
		}

		// tell point to center
		Vector3 p1 = transform.InverseTransformPoint(triangles[0].transform.position);
		Vector3 p2 = transform.InverseTransformPoint(triangles[1].transform.position);
		Vector3 p3 = transform.InverseTransformPoint(triangles[2].transform.position);

		// The flash sits on the centroid of the three points, in local space.
		flash.transform.localPosition = (p1 + p2 + p3) / 3;

		// work out texture coordinates
		Vector2 uv1 = new Vector2(Mathf.InverseLerp(_uvBounds.xMin, _uvBounds.xMax, triangles[0].transform.position.x), Mathf.InverseLerp(_uvBounds.yMin, _uvBounds.yMax, triangles[0].transform.position.y));
		Vector2 uv2 = new Vector2(Mathf.InverseLerp(_uvBounds.xMin, _uvBounds.xMax, triangles[1].transform.position.x), Mathf.InverseLerp(_uvBounds.yMin, _uvBounds.yMax, triangles[1].transform.position.y));
		Vector2 uv3 = new Vector2(Mathf.InverseLerp(_uvBounds.xMin, _uvBounds.xMax, triangles[2].transform.position.x), Mathf.InverseLerp(_uvBounds.yMin, _uvBounds.yMax, triangles[2].transform.position.y));

		// Vertices are local positions, while the UVs come from world x and y through InverseLerp,
		// which clamps them to 0-1 within _uvBounds.
		_triangleMesh.vertices = new []{ p1, p2, p3 };
		_triangleMesh.triangles = new []{ 0, 1, 2 };
		_triangleMesh.uv = new []{ uv1, uv2, uv3 };

		GetComponent<MeshFilter>().mesh = _triangleMesh;
	}

	/// <summary>
	/// Advances one stage. It marks triangle _deadCount full and then increments, so the new value
	/// selects the next frequency, sound, animation, script and explosion. frequencies,
	/// connectedSounds, trisTriggers and explodeTris each need three entries.
	/// </summary>
	void OnPreFilled()
	{
        Debug.Log("Did Prefill");

        triangles[_deadCount].UpdateFill(1);

		_deadCount++;

		if (_deadCount < 3)
		{
			GetComponent<RadioStation>().frequencyFM = frequencies[_deadCount];

			// After the increment, _deadCount - 1 is the stage just finished, so stage 1 plays
			// connectedSounds[0].
			_connectedSource.clip = connectedSounds[_deadCount - 1];
			_connectedSource.volume = 0.8f;
			_connectedSource.loop = false;
			_connectedSource.Play();
		}

		if (_deadCount == 1)
		{
            gameObject.GetComponent<Animator>().Play("ClosePortal02_Start01");
            trisTriggers[0].Run();
            SetUpExplodeTri(0);
        }
        else if (_deadCount == 2)
		{
            gameObject.GetComponent<Animator>().Play("ClosePortal02_Start02");
            trisTriggers[1].Run();
            SetUpExplodeTri(1);
        }
        else if (_deadCount == 3)
		{
            gameObject.GetComponent<Animator>().Play("ClosePortal02_Start03");
            trisTriggers[2].Run();
            SetUpExplodeTri(2);

			// The third stage skips the block above because _deadCount is no longer below 3, so
			// its sound is played here.
			_connectedSource.clip = connectedSounds[_deadCount - 1];
			_connectedSource.volume = 0.8f;
			_connectedSource.loop = false;
			_connectedSource.Play();
		}
		else if (_deadCount == 4)
		{
			Debug.Log("Did final state");
		}

		// Zeroing the fill makes the next triangle start from empty. It also keeps OnFillUpdated
		// from shaking or lighting anything later in the same call.
		_fillAmount = 0;
	}

	void SetUpExplodeTri(int truNum)
	{
		explodeTris[truNum].SetActive(true);
		// Copies the triangle's local position but its world rotation.
		explodeTris[truNum].transform.localPosition = triangles[truNum].transform.localPosition;
		explodeTris[truNum].transform.rotation = triangles[truNum].transform.rotation;
		explodeTris[truNum].GetComponent<Animator>().Play("TriExplode01");
	}


	/// <summary>
	/// Acts only while a radio exists and is switched off.
	/// </summary>
	void OnEmptied()
	{
		if (_radio != null && !_radio.isOn)
		{
			// reduce the triangles filled count
			if (_count > 0 && _count < 3)
			{
				// set the topmost triangle to empty
				triangles[_count].UpdateFill(0);

				// triangles[_count] is the one just above the filled ones and is emptied first.
				// Then _count drops to the topmost filled triangle, which is reset, and that
				// triangle's frequency becomes the station again.
				_count--;

				GetComponent<RadioStation>().frequencyFM = frequencies[_count];

				triangles[_count].Reset();

				// Only link 0 can stay visible, and only while at least one triangle is still
				// counted.
				_links[1].EnableLine(false);
				_links[2].EnableLine(false);
				_links[0].EnableLinesPrt(false);

				if (_count < 1)
				{
					_links[0].EnableLine(false);
				}

				// Sets the fill just under 1, the value at which OnFillUpdated would advance a
				// stage.
				_fillAmount = 0.99f;
			}
			else if (_count == 0)
			{
				// Reports an exit only once, since _started is cleared right after.
				if (_started)
					TriggerUsed(TriggerState.Exited);
				
				_started = false;
			}
		}
	}

	/// <summary>
	/// Everything here is ignored once three stages are done. The current stage's orb glows at
	/// three times the fill (0.5 gives intensity 1.5), while later orbs stay dark.
	/// </summary>
	protected override void OnFillUpdated(float newFillAmount)
	{
		if (_deadCount < 3)
		{
			if (_fillAmount >= 1)
			{
				OnPreFilled();
			}
			if (_fillAmount > 0.01f)
			{
				// Runs on each call while the fill is above 0.01, so the current triangle keeps
				// shaking as it fills.
				iTween.ShakeRotation(triangles[_deadCount].gameObject, Vector3.one*50, .25f);
				didShake = true;
			}
			if (_deadCount == 0)
			{
				glowOrbs[0].material.SetFloat("_Intensity", newFillAmount*3);
				glowOrbs[1].material.SetFloat("_Intensity", 0);
				glowOrbs[2].material.SetFloat("_Intensity", 0);

				UpdateFillSounds();
			}
			if (_deadCount == 1)
			{
				glowOrbs[1].material.SetFloat("_Intensity", newFillAmount*3);
				glowOrbs[2].material.SetFloat("_Intensity", 0);

				UpdateFillSounds();
			}
			if (_deadCount == 2)
			{
				glowOrbs[2].material.SetFloat("_Intensity", newFillAmount*3);

				UpdateFillSounds();
			}
			if (_fillAmount < 0.01f && didShake == true)
			{
				didShake = false;
			}
		}

	}

	/// <summary>
	/// Called only for stages 0 to 2.
	/// </summary>
	void UpdateFillSounds()
	{
		if (_radio != null && _radio.isOn)
		{
			// Restarts the connecting clip when it has stopped or belongs to another stage.
			if (!_connectingSource.isPlaying || _connectingSource.clip != connectingSounds[_deadCount])
			{
				if (_deadCount < connectingSounds.Count)
				{
					_connectingSource.clip = connectingSounds[_deadCount];
					_connectingSource.Play();
				}
			}

			if (_deadCount == 0)
			{
				// In the first stage the volume jumps straight to four times the fill, reaching
				// full at a quarter fill. Later stages ease toward that target at one unit per
				// second.
				_connectingSource.volume = Mathf.Clamp01(_fillAmount * 4f);
			}

			if (_deadCount < 4)
			{
                _connectingSource.volume = Mathf.MoveTowards(_connectingSource.volume, Mathf.Clamp01(_fillAmount * 4f), Time.deltaTime );
                // Pitch rises with stage and fill: stage 1 at half fill gives 0.8 + 0.2 + 0.1 =
                // 1.1.
                _connectingSource.pitch = 0.8f + (_deadCount * 0.2f) + (_fillAmount * 0.2f);
			}
			if (_deadCount == 3)
			{
				if (CompleteSoundCut)
				{
					_connectingSource.volume = Mathf.MoveTowards(_connectingSource.volume, 0, Time.deltaTime / 6f);
				}
				else
				{
					_connectingSource.volume = Mathf.MoveTowards(_connectingSource.volume, 0, Time.deltaTime / 4f);
				}
			}
		}
		else
		{
			// With the radio off or missing, the clip fades to silence at one unit per second.
			_connectingSource.volume = Mathf.MoveTowards(_connectingSource.volume, 0, Time.deltaTime);
		}

	}

	bool _completed;
	/// <summary>
	/// Plays the completion sequence once. It shows the flash and mesh, fades the mesh in over two
	/// seconds, loops a connecting clip and fades both sources, and animates every link. It also
	/// blends layer 1 of the main camera's animator if the camera has one, then reports the trigger
	/// as entered.
	/// </summary>
	protected override void OnFilled()
	{	
		// While full and tuned, SetFillAmount calls this every frame.
		if (_completed) return;
		_completed = true;
		// show the flash
		flash.enabled = true;
		GetComponent<Renderer>().enabled = true;

		// quick animation to jazz it up
		GetComponent<Animator>().CrossFade("PortalFlash", 0);

		// fade in the completed effect
		StartCoroutine(AnimateAlpha(2f));

		// set up the sound effects
		_connectedSource.clip = connectingSounds[_count];
		// The clip is connectingSounds[_count], so the list needs an entry at that index, which is
		// 3 after FinishPortal.
		_connectedSource.loop = true;
		_connectedSource.volume = 0.5f;
		_connectedSource.Play();

		_connectingSource.Fade(0, 5f);
		_connectedSource.Fade(0, 5f);

		// fire the triangle link effects
		foreach (TriangleLink link in _links)
		{
			StartCoroutine(link.Animate());
		}

		// get the camera and join in on the animation
		if (Camera.main.GetComponent<Animator>() != null)
		{
			Camera.main.GetComponent<Animator>().SetLayerWeight(1, 1f);
			Camera.main.GetComponent<Animator>().CrossFade("Empty", 1f, 1);
		}

		// now tell the radio to shut off / disable us
		TriggerUsed(TriggerState.Entered);
	}

	/// <summary>
	/// Puts the portal straight into its finished state. _count 3 makes isFilled true, all three
	/// triangles are full and all three lines are shown.
	/// </summary>
	public void FinishPortal()
	{
		_count = 3;

		triangles[0].UpdateFill(1);
		triangles[1].UpdateFill(1);
		triangles[2].UpdateFill(1);

		_links[0].EnableLine(true);
		_links[1].EnableLine(true);
		_links[2].EnableLine(true);

		// show the effect
		GetComponent<Renderer>().enabled = true;
	}

	void SwitchToRender()
	{
		GetComponent<Renderer>().material = renderMat;
	}

	void RenderFromStarfield()
	{
		starfield.SetDestinationMaterial();
	}

	/// <summary>
	/// KillPortal and SetUpDeadPortal differ only in whether the triangles are hidden or shown.
	/// Both switch to the starfield and keep only the bare line of each link.
	/// </summary>
	public void KillPortal()
	{
	  	RenderFromStarfield();

		// remove the checks
		triangles[0].gameObject.SetActive(false);
		triangles[1].gameObject.SetActive(false);
		triangles[2].gameObject.SetActive(false);

		_links[0].EnableAll(false);
		_links[1].EnableAll(false);
		_links[2].EnableAll(false);

		_links[0].EnableLine(true);
		_links[1].EnableLine(true);
		_links[2].EnableLine(true);
    }

	public void SetUpDeadPortal()
	{
		RenderFromStarfield();

		triangles[0].gameObject.SetActive(true);
		triangles[1].gameObject.SetActive(true);
		triangles[2].gameObject.SetActive(true);

		_links[0].EnableAll(false);
		_links[1].EnableAll(false);
		_links[2].EnableAll(false);

		_links[0].EnableLine(true);
		_links[1].EnableLine(true);
		_links[2].EnableLine(true);
	}

	 /// <summary>
	 /// Fades the mesh from transparent white to white over time seconds while easing _Intensity
	 /// from 1 to 2.
	 /// </summary>
	 IEnumerator AnimateAlpha(float time)
	{
		Renderer rend = GetComponent<Renderer>();

		rend.enabled = true;

		float t = 0;

		while (t < 1)
		{
			t = Mathf.MoveTowards(t, 1, Time.deltaTime / time);
			rend.material.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, t);

			// ease out with a slight overshoot
			float eased = t - 1;
			// Back-style ease-out: t 0 gives 0 and t 1 gives 1, but t 0.8 gives about 1.046, so
			// intensity briefly passes 2 (about 2.05) before settling.
			eased = eased * eased * (2.70158f * eased + 1.70158f) + 1;
			rend.material.SetFloat("_Intensity", Mathf.LerpUnclamped(1, 2, eased));
			yield return null;
		}
	}
	
}
