/*
 * Draws one link between two world points as a 50-point line carrying a wandering jitter pulse.
 * Two particle systems are stretched over the part of the link given by a 0 to 1 amount.
 * SuperPortal calls UpdateLinkPositioning each LateUpdate while a link stage is active, and uses
 * the Enable methods, Animate and SetDead to switch parts on, brighten or darken them. The _amp
 * fields carry pulse state across calls, so each call both advances and draws the pulse. Under
 * ExecuteInEditMode, Awake hides the parts only in play mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class TriangleLink : MonoBehaviour
{
    public ParticleSystem lines1;
    public ParticleSystem lines2;
    public LineRenderer line;
    public Color glowColor = Color.white;

    float _ampStartT;
    float _ampTime;
    /// <summary>
    /// _ampTime starts at 0, so the first pulse uses these defaults: start 0, no drift, one second.
    /// </summary>
    float _ampDuration = 1;
    float _ampSpeed;

    public float maxPulseSize = 1f;

    bool _autoUpdate;

    void Awake ()
    {
        if (!Application.isPlaying)
            return;
        EnableAll(false);
    }

    void Update ()
    {
        try
        {
            if (!_autoUpdate)
                if (Application.isPlaying)
                    return;
        }
        catch (System.Exception)
        {
        }
    }

    public void EnableAll (bool on)
    {
        EnableLinesPrt(on);
        EnableLine(on);
    }

    public void EnableLinesPrt (bool on)
    {
        lines1.EnableEmission(on);
        lines2.EnableEmission(on);
    }
    
    public void EnableLine (bool on)
    {
        line.enabled = on;
    }

    public void SetDead()
    {
        line.material.color = Color.black;
    }

    public IEnumerator Animate ()
    {
        float t = 0;

        while (t < 1)
        {
            t = Mathf.MoveTowards(t, 1, Time.deltaTime / 2);
            line.material.color = Color.Lerp(Color.white, glowColor, t);
            line.material.SetFloat("_Intensity", Mathf.Lerp(2.5f, 4f, t));
            yield return null;
        }
    }

    public void UpdateLinkPositioning (Vector3 from, Vector3 to, float amt)
    {
        // The line always spans the whole from-to segment; only the particles and the x of the
        // shader's _Gradient use the partial amount amt.
        Vector3 toReal = (to-from)*amt;
        Vector3 toSize = from + toReal;
        
        var main = lines1.main;
        main.startSize = toReal.magnitude/2f;
        var main2 = lines2.main;
        main2.startSize = toReal.magnitude/2f;
        lines1.transform.position = (from+toSize)/2;
        lines2.transform.position = (from+toSize)/2;
        lines1.transform.rotation = Quaternion.LookRotation(-Vector3.forward, toReal);
        lines2.transform.rotation = Quaternion.LookRotation(-Vector3.forward, -toReal);
        
        

        // _ampTime runs from 0 to 1 over _ampDuration seconds; at 1, a new pulse starts at a
        // random point along the shown part and drifts up to one line length per second.
        if (_ampTime >= 1) {
            _ampStartT = Random.Range(0.05f, amt-0.05f);
            _ampSpeed = Random.Range(-1f, 1f);
            _ampDuration = Random.Range (0.5f, 1.5f);
            _ampTime = 0;
        }
        _ampStartT = Mathf.Clamp (_ampStartT + (_ampSpeed * Time.deltaTime), 0, 1);

        float ampEndT = Mathf.Clamp (_ampStartT+0.2f, 0, 1);
        _ampTime += Time.deltaTime / _ampDuration;
        // Strength is a tent over the pulse's life: 0 at its start and end, and 1 halfway.
        float ampStrength = 1f - (2 * Mathf.Abs(_ampTime-0.5f));

        Vector3 perp = Vector3.Cross((to-from).normalized, Vector3.forward);
        
        int resolution = 50;
        line.useWorldSpace = true;
        line.positionCount = resolution;
        for (int i = 0; i < resolution; i++) {
            float t = i / (resolution - 1f);
            Vector3 pos = Vector3.Lerp(from, to, t);
            if (t > _ampStartT && t < ampEndT) {
                float tProg = Mathf.InverseLerp (_ampStartT, ampEndT, t);
                // The offset peaks at the centre of the 0.2-wide window: with the window at 0.4 to
                // 0.6, the point at 0.5 at the pulse's peak gets a fresh random offset within
                // ±0.25·maxPulseSize on every call.
                float tProgAmt = (1f - (2 * Mathf.Abs(tProg-0.5f)))*ampStrength*0.25f;
                var delta = Random.Range (-tProgAmt * maxPulseSize, tProgAmt * maxPulseSize);
                pos += delta*perp;
            } 
            

            line.SetPosition(i, pos);
        }

        if (Application.isPlaying) 
            line.material.SetVector("_Gradient", new Vector4(amt, 0.15f, 1, 0));
        
    }
    
}
