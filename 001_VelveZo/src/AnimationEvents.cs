/*
 * Plays sounds and particles on cue from animation events. Awake builds a child object carrying an
 * audio source obtained from MasterVolumeManager and caches the Animator. The random-sound and
 * footstep methods then pick one clip from a group and scale its volume by the animator's current
 * velocity, so nothing plays while the character stands still.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

/// <summary>
/// A named group of clips: each play picks one of possibleSounds at random, and volume is the base
/// multiplier before speed scaling.
/// </summary>
[Serializable]
public class RandomSound {
    public string name = "";
    public List<AudioClip> possibleSounds = new List<AudioClip>();
    public float volume = 1f;
}

public class AnimationEvents : MonoBehaviour {
    public List<RandomSound> randomSounds = new List<RandomSound>();
    public RandomSound footsteps = new RandomSound();

    public AudioMixerGroup mixerGroup = null;
    private AudioSource _audio;
    private Animator _anim;
    /// <summary>
    /// Must run before PlayRandomSound and PlayFootstep, which read both _audio and _anim.
    /// </summary>
    void Awake() {
        var go = new GameObject();
        go.transform.SetParent(this.transform);
        go.transform.localPosition = Vector3.zero;
        _audio = MasterVolumeManager.main.AttachAudioSource(go, mixerGroup);
        _anim = GetComponent<Animator>();
    }

    public void PlaySound(AudioClip clip) {
        GetComponent<AudioSource>().PlayOneShot(clip);
    }

    public void PlayParticle(ParticleSystem particle) {
        Instantiate(particle).Play();
    }

    public void PlayRandomSound(string soundID) {
        // The sqrMagnitude threshold of 0.1 corresponds to a speed of about 0.32 units per second.
        if(_anim.velocity.sqrMagnitude > 0.1f) {
            foreach(RandomSound r in randomSounds) {
                if(r.name == soundID) {
                    // Every group whose name matches plays, not just the first. Example: volume 1
                    // at speed 5 gives 1 * 5 / 10 = 0.5.
                    _audio.PlayOneShot(r.possibleSounds[UnityEngine.Random.Range(0, r.possibleSounds.Count)], (r.volume * _anim.velocity.magnitude) / 10f);
                }
            }
        }
    }

    public void PlayFootstep() {
        // Footsteps are also skipped at a time scale of 3 or more.
        if(_audio == null || footsteps.possibleSounds.Count == 0 || _anim.velocity.sqrMagnitude <= 0.1f || Time.timeScale >= 3f) return;
        // The square root softens speed. Example: volume 0.5 at speed 4 gives 0.5 * 2 = 1.0.
        float volume = footsteps.volume * Mathf.Sqrt(_anim.velocity.magnitude);
        _audio.PlayOneShot(footsteps.possibleSounds[UnityEngine.Random.Range(0, footsteps.possibleSounds.Count)], volume);
    }
}
