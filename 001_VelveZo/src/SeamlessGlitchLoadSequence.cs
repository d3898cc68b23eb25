using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A glitch load that cuts straight into the new scene instead of flashing white and fading
/// through black. The new scene is held back until a script says the glitch is ready
/// (SetSeamlessGlitchReady), and the given clip plays at the cut.
/// </summary>
public class SeamlessGlitchLoadSequence : GlitchLoadSequence
{
    public static AudioClip clip = null;
    public static bool readyToLoad = false;

    public override IEnumerator OnFinishLoad()
    {
        while (!readyToLoad)
        {
            yield return null;
        }

        // Both are used up by this load, so the next seamless load waits for its own signal.
        readyToLoad = false;
        if (clip != null)
        {
            // The sound object is kept over the scene change and removed once the clip is over.
            GameObject go = new GameObject("SeamlessGlitchSound");
            GameObject.DontDestroyOnLoad(go);
            AudioSource source = MasterVolumeManager.main.AttachAudioSource(go, MasterVolumeManager.main.sfxGame);
            source.spatialBlend = 0;
            source.PlayOneShot(clip);
            GameObject.Destroy(go, clip.length + 0.5f);
            clip = null;
        }
    }
}
