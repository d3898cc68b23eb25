/*
 * Fades the attached AudioSource's volume up toward 1 each frame, then destroys only this
 * component, not the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class AudioFade : MonoBehaviour
{
    private AudioSource m_audioSource;
    public int approxSecondsToFade = 10;

    void OnEnable()
    {
        m_audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (m_audioSource.volume < 1)
        {
            // Default 10 gives a step of deltaTime/11, so silence to full volume takes about 11
            // seconds.
            m_audioSource.volume += Time.deltaTime / (approxSecondsToFade + 1);
        }
        else
        {
            Destroy(this);
        }

    }
}
