/*
 * Holds editable name lists, created as an asset from the menu. ScriptChannelSystem matches them
 * exactly against script, interactable and channel names to route scripts and decide which
 * channels get stopped or skipped.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "ScriptChannelSystemRuleset", menuName = "NightTool/Custom/ScriptChannelSystemRuleset")]
public class ScriptChannelSystemRuleset : ScriptableObject
{
    public List<string> _interactablesSecondaryChannel;
    public List<string> _scriptsThatInterrupt;

    public List<string> _scriptBackgroundChannel;
    public List<string> _channelsAllowInterruption;
    public List<string> _criticalPathChannels;
    public List<string> _interactableAndScriptChannelSync;
    public List<string> _disableWhenSecondChannelBusy;
}
