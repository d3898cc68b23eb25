/*
 * Drives a three-stage portal built from three TriangleEffect markers. As the radio fill rises,
 * each triangle fills in turn, the RadioStation frequency moves to the next entry, and
 * TriangleLink lines grow between the finished triangles. OnFillUpdated is the hub: it calls
 * OnPreFilled when a stage completes and OnEmptied when the fill drains, then passes the partial
 * fill to the current triangle and to the connecting sound. LateUpdate rebuilds a one-triangle
 * mesh across the markers every frame, with UVs mapped through a square box set up in Start. After
 * the third stage OnFilled reveals the mesh, the flash and the link animations, and FinishPortal
 * jumps straight to that state.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Portal : RadioTrigger
{
    bool isFilled
    {
        // True once all three stages are complete.
        get { return _count >= 3; }
    }

    public List<TriangleEffect> triangles = new List<TriangleEffect>();
    /// <summary>
    /// Holds one link per triangle, created in Start. Link 0 joins triangles 0 and 1, link 1 joins
    /// 1 and 2, and link 2 joins 0 and 2.
    /// </summary>
    List<TriangleLink> _links = new List<TriangleLink>();
    public TriangleLink linkPrefab;
    public Texture starryImage;
    public Renderer flash;
    public Material renderMat;

    public Light lightEffect;

    public RenderToMaterial starfield;

    public bool CompleteSoundCut;

    //Sounds
    public List<AudioClip> connectingSounds = new List<AudioClip>();
    /// <summary>
    /// Both lists are indexed by stage. connectedSounds 0 to 2 play as each triangle completes.
    /// connectingSounds loops during a stage, and OnFilled reads index 3, so that list needs four
    /// clips.
    /// </summary>
    public List<AudioClip> connectedSounds = new List<AudioClip>();

    //cached audio
    AudioSource _connectedSource;
    AudioSource _connectingSource;

    /// <summary>
    /// Counts the completed triangles, from 0 to 3. It is also the index of the triangle, frequency
    /// and sound for the stage in progress.
    /// </summary>
    int _count = 0;
    /// <summary>
    /// Set when the first triangle completes and cleared when the portal drains back to nothing, so
    /// Exited is reported only after some progress.
    /// </summary>
    bool _started;

    /// <summary>
    /// These buffers are reused by LateUpdate for the single triangle instead of being allocated
    /// each frame.
    /// </summary>
    Vector3[] verts = new Vector3[3];
    int[] tris = new int[3];
    Vector2[] uvs = new Vector2[3];
    Mesh _triangleMesh;
    /// <summary>
    /// A square in world x/y that the triangle corners are normalized into to get UVs.
    /// </summary>
    Rect _uvBounds;

    Renderer _mesh;
    /// <summary>
    /// The frequency to tune for each stage, indexed 0 to 2 by _count.
    /// </summary>
    public List<float> frequencies;

    Vector2 uv1, uv2, uv3;
    // Use this for initialization
    void Start()
    {
        _mesh = GetComponent<Renderer>();
        _triangleMesh = new Mesh ();

        flash.enabled = false;
        // Start reads triangles 0 to 2 and frequencies[0], so at least three triangles and one
        // frequency must be assigned.
        for (int i = 0; i < triangles.Count; i++)
        {
            _links.Add (Instantiate(linkPrefab));
            _links[i].transform.parent = transform;
            _links[i].transform.localPosition = Vector3.zero;
        }

        GetComponent<MeshFilter> ().mesh = _triangleMesh;

        // Set up UV bounding box
        float minX = Mathf.Min (triangles [0].transform.position.x, triangles [1].transform.position.x, triangles [2].transform.position.x) - 1;
        float maxX = Mathf.Max (triangles [0].transform.position.x, triangles [1].transform.position.x, triangles [2].transform.position.x) + 1;
        float minY = Mathf.Min (triangles [0].transform.position.y, triangles [1].transform.position.y, triangles [2].transform.position.y) - 1;
        float maxY = Mathf.Max (triangles [0].transform.position.y, triangles [1].transform.position.y, triangles [2].transform.position.y) + 1;

        // The box spans the triangles' world x and y, with one unit of padding on every side.
        _uvBounds = new Rect (minX, minY, maxX - minX, maxY - minY);
        _uvBounds.ShrinkTowardsCenter (new Vector2 (_uvBounds.width - _uvBounds.height, 0));

        // Pads the shorter side equally at both ends so the box becomes square and stays centered.
        // For example, a 6 by 4 box gives a border of 2, y moves down 1 and height becomes 6;
        // after that the next check no longer holds.
        if (_uvBounds.width > _uvBounds.height) {
            float borderSize = _uvBounds.width - _uvBounds.height;
            _uvBounds.y -= borderSize / 2;
            _uvBounds.height += borderSize;
        }

        if (_uvBounds.width < _uvBounds.height) {
            float borderSize = _uvBounds.height - _uvBounds.width;
            _uvBounds.x -= borderSize / 2;
            _uvBounds.width += borderSize;
        }

        _mesh.enabled = false;
        // Tunes the radio for the first stage.
        GetComponent<RadioStation>().frequencyFM = frequencies[0];

        //Sounds
        _connectedSource = MasterVolumeManager.main.AttachAudioSource(gameObject, MasterVolumeManager.main.masterSfxMixer);
        _connectingSource = MasterVolumeManager.main.AttachAudioSource(gameObject, MasterVolumeManager.main.masterSfxMixer);

        foreach (var triangle in triangles)
        {
            triangle.UpdateFill (0);
        }

        // When conditionsMet is false the portal starts already complete. Otherwise the child
        // cameras stay off until FinishPortal turns them on.
        if (!conditionsMet)
        {
            //completed
            FinishPortal();
            RenderFromStarfield();
        }
        else
        {
            Camera[] cameras = GetComponentsInChildren<Camera>();
            foreach (Camera cam in cameras)
            {
                cam.enabled = false;
            }
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (triangles.Count >= 3)
        {
            if (triangles[0].isFull)
            {
                // A link is fully drawn when _fillAmount reaches 0.5, which is the point where the
                // next triangle starts filling (its fill is _fillAmount*2-1). For example, a fill
                // of 0.25 draws half the line.
                float lineFillAmount = triangles[1].isFull ? 1 : _fillAmount * 2;
                _links[0].UpdateLinkPositioning(triangles[0].transform.position, triangles[1].transform.position, Mathf.Clamp01(lineFillAmount));
            }

            if (triangles[1].isFull)
            {
                float lineFillAmount = triangles[2].isFull ? 1 : _fillAmount * 2;
                _links[1].UpdateLinkPositioning(triangles[1].transform.position, triangles[2].transform.position, Mathf.Clamp01(lineFillAmount));

                // Link 2 closes the shape back to triangle 0 with the same progress as link 1.
                _links[2].UpdateLinkPositioning(triangles[0].transform.position, triangles[2].transform.position, Mathf.Clamp01(lineFillAmount));
            }

            Vector3 p1 = transform.InverseTransformPoint(triangles[0].transform.position);
            Vector3 p2 = transform.InverseTransformPoint(triangles[1].transform.position);
            Vector3 p3 = transform.InverseTransformPoint(triangles[2].transform.position);
            // The flash sits at the centroid of the corners, in local space.
            flash.transform.localPosition = (p1 + p2 + p3) / 3;

            // The UVs come from world x/y normalized inside the square _uvBounds, so the texture
            // keeps its aspect, while the vertices use local positions.
            uv1.x = Mathf.InverseLerp(_uvBounds.xMin, _uvBounds.xMax, triangles[0].transform.position.x);
            uv1.y = Mathf.InverseLerp(_uvBounds.yMin, _uvBounds.yMax, triangles[0].transform.position.y);

            uv2.x = Mathf.InverseLerp(_uvBounds.xMin, _uvBounds.xMax, triangles[1].transform.position.x);
            uv2.y = Mathf.InverseLerp(_uvBounds.yMin, _uvBounds.yMax, triangles[1].transform.position.y);

            uv3.x = Mathf.InverseLerp(_uvBounds.xMin, _uvBounds.xMax, triangles[2].transform.position.x);
            uv3.y = Mathf.InverseLerp(_uvBounds.yMin, _uvBounds.yMax, triangles[2].transform.position.y);

            verts[0] = p1;
            verts[1] = p2;
            verts[2] = p3;
            tris[0] = 0;
            tris[1] = 1;
            tris[2] = 2;

            uvs[0] = uv1;
            uvs[1] = uv2;
            uvs[2] = uv3;

            _triangleMesh.vertices = verts;
            _triangleMesh.triangles = tris;
            _triangleMesh.uv = uvs;
            GetComponent<MeshFilter>().mesh = _triangleMesh; //Assign mesh back to mesh so that changes apply
        }
    }

    /// <summary>
    /// Called when a stage's fill reaches 1. It locks the current triangle full, plays that stage's
    /// sound and advances _count.
    /// </summary>
    void OnPreFilled()
    {
        if (_count < 3) //Just a sanity check
        {
            triangles[_count].UpdateFill(1);
            _connectedSource.PlayOneShot(connectedSounds[_count]);
            _started = true;
            _count++;

            if (_count < 3)
            {
                GetComponent<RadioStation>().frequencyFM = frequencies[_count];
                // _fillAmount is the base-class fill. Setting it to zero starts the next stage's
                // progress from empty.
                _fillAmount = 0;
                _links [0].EnableLine (true);

                // From the second completion on, all three links are shown so the remaining edges
                // can grow.
                if (_count > 1) {
                    _links [0].EnableAll (true);
                    _links [1].EnableLine (true);
                    _links [2].EnableLine (true);
                }
            }
            else
            {
                // Sets the frequency to 0 once all three stages are done.
                GetComponent<RadioStation>().frequencyFM = 0;
                _links [1].EnableAll (true);
                _links [2].EnableAll (true);
                OnFilled ();
            }
        }
    }

    void OnEmptied()
    {
        // Runs at zero fill and acts only while a radio is present and switched off.
        if (_radio != null && !_radio.isOn)
        {
            // Steps back one stage: the emptied triangle is cleared, the previous one is reset and
            // its frequency is restored. A finished portal (_count of 3) is not undone here.
            if (_count > 0 && _count < 3)
            {
                triangles[_count].UpdateFill(0);
                _count--;
                GetComponent<RadioStation>().frequencyFM = frequencies[_count];
                triangles[_count].Reset();
                _links [1].EnableLine (false);
                _links [2].EnableLine (false);

                _links [0].EnableLinesPrt (false);
                if (_count < 1) {
                    _links [0].EnableLine (false);
                }
                // Setting the fill to 0.99 leaves the previous stage nearly full, so it must drain
                // again before the next step back.
                _fillAmount = 0.99f;
            } else if (_count == 0) {
                if (_started)
                    TriggerUsed (TriggerState.Exited);
                _started = false;
            }
        }
    }

    /// <summary>
    /// Works from the base _fillAmount rather than from newFillAmount.
    /// </summary>
    protected override void OnFillUpdated(float newFillAmount)
    {
        if (triangles.Count < 3)
        {
            return;
        }

        if (_fillAmount >= 1)
        {
            OnPreFilled();
        }
        else if (_fillAmount <= 0.0f)
        {
            OnEmptied();
        }

        // This block also runs after OnPreFilled has set the fill to zero, so the new stage is
        // drawn in the same call.
        if (_fillAmount < 1)
        {
            if (_count == 0)
            {
                triangles[_count].UpdateFill(_fillAmount);
            }
            else if (_count < 3)
            {
                // Later triangles only begin at half fill, after their link line is complete. For
                // example, a fill of 0.75 gives 0.5.
                triangles[_count].UpdateFill(_fillAmount * 2 - 1);

                // On the last stage the camera animator's layer 1 weight and the light intensity
                // follow the fill. The light runs from 0 to 3, so half fill gives 1.5.
                if (_count == 2 && Camera.main.GetComponent<Animator>() != null) {
                    Camera.main.GetComponent<Animator> ().SetLayerWeight (1, _fillAmount);
                    if (lightEffect != null) {
                        lightEffect.intensity = Mathf.Lerp (0f, 3f, _fillAmount);
                    }
                }
            }

            UpdateFillSounds();
        }
    }

    void UpdateFillSounds()
    {
        // Swaps in the stage's clip when the stage has changed or playback has stopped.
        if (!_connectingSource.isPlaying || _connectingSource.clip != connectingSounds[_count])
        {
            if (_count < connectingSounds.Count)
            {
                _connectingSource.clip = connectingSounds[_count];
                _connectingSource.Play();
            }
        }

        if(_count == 0)
        {
            // Stage 0 fades in and reaches full volume at a fill of 0.25.
            _connectingSource.volume = Mathf.Clamp01(_fillAmount * 4);
        }

        if (_count < 3)
        {
            // Pitch rises with each stage and within each stage. Stage 1 at half fill gives 0.8 +
            // 0.2 + 0.1 = 1.1.
            _connectingSource.pitch = 0.8f + _count * 0.2f + _fillAmount * 0.2f;
        }

        if (_count == 3)
        {
            // Volume falls from 1 to 0 in 6 seconds when CompleteSoundCut is set, and in 4 seconds
            // otherwise.
            if (CompleteSoundCut) {
                _connectingSource.volume = Mathf.MoveTowards (_connectingSource.volume, 0, Time.deltaTime / 6);
            } else {
                _connectingSource.volume = Mathf.MoveTowards (_connectingSource.volume, 0, Time.deltaTime / 4);
            }
        }
    }

    /// <summary>
    /// Latches OnFilled so the completion effects run only once.
    /// </summary>
    bool _completed;
    protected override void OnFilled()
    {
        // The completing frame reaches here from OnPreFilled and again from SetFillAmount.
        if (_completed) return;
        _completed = true;
        flash.enabled = true;
        _mesh.enabled = true;
        GetComponent<Animator>().CrossFade("PortalFlash", 0);
        StartCoroutine(StaticScriptCommands.ColorCorrect(0.15f, 0f, 0f, 5f));
        StartCoroutine(AnimateAlpha(2.0f));

        // _count is 3 here, so the loop uses the fourth connecting clip.
        _connectedSource.clip = connectingSounds[_count];
        _connectedSource.loop = true;
        _connectedSource.volume = 0.5f;
        _connectedSource.Play();

        _connectingSource.Fade(0, 5);
        _connectedSource.Fade(0, 5);

        foreach (TriangleLink tl in _links)
        {
            StartCoroutine (tl.Animate ());
        }

        // Layer 1 is forced to full weight, then cross-faded to the "Empty" state over one second.
        if (Camera.main.GetComponent<Animator>() != null) {
            Camera.main.GetComponent<Animator> ().SetLayerWeight (1, 1f);
            Camera.main.GetComponent<Animator> ().CrossFade ("Empty", 1.0f, 1);
        }
        TriggerUsed(TriggerState.Entered);
    }

    public void FinishPortal()
    {
        // With _count already 3, any OnPreFilled call caused by this fill skips the per-stage
        // steps, and OnFilled uses _count 3 for its clip.
        _count = 3;
        SetFillAmount(1);

        _links[0].EnableLine(true);
        _links[1].EnableLine(true);
        _links[2].EnableLine(true);

        _mesh.enabled = true;

        // Turns on the child cameras that Start disabled.
        Camera[] cameras = GetComponentsInChildren<Camera>();
        foreach (Camera cam in cameras)
        {
            cam.enabled = true;
        }
    }

    void SwitchToRender()
    {
        _mesh.material = renderMat;
    }

    void RenderFromStarfield()
    {
        starfield.SetDestinationMaterial();
    }

    public void KillPortal()
    {
        RenderFromStarfield();
        triangles[0].gameObject.SetActive(false);
        triangles[1].gameObject.SetActive(false);
        triangles[2].gameObject.SetActive(false);

        // The links are fully hidden first, then only their lines are shown again before they are
        // marked dead.
        _links[0].EnableAll(false);
        _links[1].EnableAll(false);
        _links[2].EnableAll(false);
        _links[0].EnableLine(true);
        _links[1].EnableLine(true);
        _links[2].EnableLine(true);
        _links[0].SetDead();
        _links[1].SetDead();
        _links[2].SetDead();
    }

    /// <summary>
    /// Fades the mesh from transparent to white over the given number of seconds.
    /// </summary>
    IEnumerator AnimateAlpha(float time)
    {
        Renderer rend = _mesh;
        rend.enabled = true;

        float t = 0;

        while (t < 1)
        {
            t = Mathf.MoveTowards(t, 1, Time.deltaTime / time);
            rend.material.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, t);
            // The curve is an ease-out-back. It runs from 0 to 1 but overshoots to about 1.1 near
            // t 0.58, so _Intensity peaks at about 2.1 before it settles at 2.
            rend.material.SetFloat("_Intensity", Mathf.LerpUnclamped(1f, 2.0f, (t - 1) * (t - 1) * (2.70158f * (t - 1) + 1.70158f) + 1));
            yield return null;
        }
    }
}
