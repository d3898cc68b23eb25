using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene-spanning coordinator that applies the ruleset across all channels.
/// </summary>
public class ScriptChannelSystem : MonoBehaviour {

    private static ScriptChannelSystem _main;
    public static ScriptChannelSystem main { get { return _main; } }

    public List<ScriptChannel> channels;
    public ScriptChannel secondaryChannel;
    public ScriptChannel backgroundChannel;
    public ScriptChannelSystemRuleset ruleset;

    // Use this for initialization
    public void Awake ()
    {
        // The latest instance to wake becomes main, and the list starts empty, so channels that
        // started before this point are not tracked.
        _main = this;
        channels = new List<ScriptChannel>();
        DontDestroyOnLoad(gameObject);
    }

    public void ProcessScript(Script script) {
        //if the script is named for it, set it to run on the background channel
        if (IsScriptInBackgroundChannelList(script)) {
            script.channel = backgroundChannel;
        }
    }

    public bool ShouldScriptAndInteractableChannelMatch(Script script) {
        return ruleset._interactableAndScriptChannelSync.Contains(script.channel.name);
    }

    public bool IsScriptInBackgroundChannelList(Script script) {
        return ruleset._scriptBackgroundChannel.Contains(script.name);
    }

    public bool IsInteractableInSecondaryChannelList(Interactable interactable) {
        return ruleset._interactablesSecondaryChannel.Contains(interactable.name);
    }

    /// <summary>
    /// When any main channel is busy, background scripts are hard stopped, and secondary scripts
    /// are hard stopped too unless every busy one is named in _scriptsThatInterrupt.
    /// </summary>
    public void Update() {
        //check each channel from 1 to whatever, and as soon as we encounter a busy one, stop there.
        for( int i=0; i < channels.Count; i++) {

            //skip the secondary channel
            if( channels[i] == secondaryChannel) {
                continue;
            }

            //skip the background channel
            if( channels[i] == backgroundChannel) {
                continue;
            }

            if( channels[i].IsChannelBusy()) {

                //if the background one is going, kill it.
                if( backgroundChannel.IsChannelBusy()) {
                    backgroundChannel.StopChannel(false);
                }

                //if the secondary is busy, and we want to kill it, then kill it
                if( secondaryChannel.IsChannelBusy(ruleset._scriptsThatInterrupt)) {
                    secondaryChannel.StopChannel(false);
                }
                break;
            }
        }
    }


    /*
    CHANNEL MANAGEMENT STUFF
    */
    public void AddChannel(ScriptChannel channel)
    {
        if(channels == null) {
            return;
        }

        channels.Add(channel);
    }

    public void RemoveChannel(ScriptChannel channel)
    {
        if(channels == null) {
            return;
        }

        channels.Remove(channel);
    }

    //if any channel is busy, return true
    public bool AreChannelsBusy()
    {
        for (int i = 0; i < channels.Count; i++)
        {
            if (channels[i].IsChannelBusy())
            {
                return true;
            }
        }
        return false;
    }

    //if any channel except the given is busy, return true
    public bool AreChannelsFree(ScriptChannel except)
    {
        for (int i = 0; i < channels.Count; i++)
        {
            //bypass if we encounter the exeption chnl
            if(channels[i] == except)
            {
                continue;
            }

            if (channels[i].IsChannelBusy())
            {
                return true;
            }
        }
        return false;
    }

    //check to see if a specific channel is busy
    public bool IsChannelBusy(ScriptChannel channel)
    {
        if(channel == null)
        {
            return false;
        }
        return channel.IsChannelBusy();
    }

    public bool IsActiveChannelBlockingSecondary() {
        for (int i = 0; i < channels.Count; i++) {
            //skip secondary
            if(channels[i] == secondaryChannel) {
                continue;
            }

            //if one has "CriticalPath" in it, continue
            if( channels[i].name.Contains("CriticalPath")) {
                continue;
            }

            //skip any in the skip list
            if( ruleset._criticalPathChannels.Contains( channels[i].name)) {
                continue;
            }

            //if it is busy, return true
            if (channels[i].IsChannelBusy()) {
                return true;
            }
        }

        return false;
    }

    public bool IsTalkSelectionBlockingSecondary() {

        if( PlayerCharacter.main == null) {
            return false;
        }

        return PlayerCharacter.main.CurrentSelection != null;
    }

    public bool AllowInterruptions( ScriptChannel channel) {
        return ruleset._channelsAllowInterruption.Contains(channel.name);
    }

    public bool IsSecondChannelOccupied() {
        return secondaryChannel.IsChannelBusy();
    }
}
