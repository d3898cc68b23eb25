/*
 * Finds an active Speaker whose characterName matches a name ignoring case, falling back to a
 * Speaker this object adds to itself in Awake.
 */
using System;
using UnityEngine;
using SELTEZA;
using UnityEngine.UI;

public class SpeakerFinder : SingletonBehaviour {

    public static SpeakerFinder main {
        get { return getMain(ref _main, true, false, true); }
    }

    private static SpeakerFinder _main;

    void Awake() {
        this.gameObject.AddComponent<Speaker>();
    }

    public Speaker FindSpeaker(string name) {
        foreach (Speaker actor in FindObjectsOfType<Speaker>()) {
            if (actor.characterName.ToLower() == name.ToLower())
                return actor;
        }
        // No match was found, so the Speaker added in Awake is returned.
        return this.GetComponent<Speaker>();
    }

}
