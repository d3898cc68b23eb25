/*
 * Plays the end credits: title cards fade in and out one after another under a full-screen noise
 * effect, then a credits panel scrolls up. After that the current save profile is deleted and the
 * default save is loaded. RollCredits, started from Start, runs the whole sequence in order and
 * calls DetermineSpeed first, so the scroll fits the time left in duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Oxenfree;

public class CreditsSequence : MonoBehaviour
{
    [System.Serializable]
    public class TitleCard
    {
        public CanvasGroup group;
        public float duration = 5f;
    }

    public List<TitleCard> titleCards = new List<TitleCard>();
    public Transform scrollingCredits;
    public float duration = 100f;
    private float _speed = 100f;

    public AudioSource music;

    public FullScreenGhostEffect ghostEffect;

    void Start()
    {
        StartCoroutine(RollCredits());
    }

    /// <summary>
    /// Zeroes and activates every card while totalling their durations, then divides the scroll
    /// distance by the time left. Example: duration 100, three 5 s cards and a 2000-unit panel on a
    /// 1080 screen give 3080 / 85 ≈ 36 units per second. Card durations must sum below duration for
    /// a positive speed.
    /// </summary>
    public void DetermineSpeed()
    {
        float time = 0;
        foreach (TitleCard titleCard in titleCards)
        {
            titleCard.group.alpha = 0;
            titleCard.group.gameObject.SetActive(true);
            time += titleCard.duration;
        }

        _speed = (scrollingCredits.GetComponent<RectTransform>().sizeDelta.y + Screen.height) / (duration - time);
    }

    public IEnumerator RollCredits()
    {
        yield return null;
        yield return null;

        DetermineSpeed();
        
        yield return new WaitForSeconds(0.35f);

        yield return null;
        yield return null;
        ColorCard.FadeToPicture(0.1f);

        MasterVolumeManager.main.ProcessAudioSource(music);

        music.Play();

        yield return new WaitForSeconds(0.1f);

        ghostEffect.enabled = true;
        ghostEffect.noiseAmount = 0.15f;

        // Fades run as separate coroutines, so a card's 0.12 s fade-out overlaps the next card's
        // fade-in; the waits 0.075 + (duration − 0.15) + 0.075 make each card take exactly its
        // duration.
        foreach (TitleCard titleCard in titleCards)
        {
            StartCoroutine(titleCard.group.Fade(1, 0.12f, 0f));
            yield return new WaitForSeconds(0.075f);
            ghostEffect.noiseAmount = 0.001f;

            yield return new WaitForSeconds(titleCard.duration - 0.15f);

            ghostEffect.noiseAmount = 0.15f;
            yield return new WaitForSeconds(0.075f);

            StartCoroutine(titleCard.group.Fade(0, 0.12f, 0f));
        }

        yield return new WaitForSeconds(0.3f);

        ghostEffect.noiseAmount = 0.0005f;
        scrollingCredits.GetComponent<RectTransform>().anchoredPosition = new Vector2(
            scrollingCredits.GetComponent<RectTransform>().anchoredPosition.x, 0);

        // Scrolls from y 0 until the panel has moved its own height plus one screen height.
        while (scrollingCredits.transform.localPosition.y < scrollingCredits.GetComponent<RectTransform>().sizeDelta.y + Screen.height)
        {
            scrollingCredits.transform.localPosition += Vector3.up * Time.deltaTime * _speed;
            yield return null;
        }

        // The profile is deleted before the default save is loaded.
        SaveUtility.DeleteProfile(SaveUtility.currentProfile);
        LoadGame();
    }

    private void LoadGame()
    {
        LevelLoader.main.beginSceneOnLoad = false;
        LevelLoader.main.showMenuOnLoad = true;
        LevelLoader.main.autosaveEnabled = true;
        Dialog.UnloadAllPackages(false);

        SaveUtility.LoadGame(GlobalValueManager.main.defaultSaveKey);
    }
}
