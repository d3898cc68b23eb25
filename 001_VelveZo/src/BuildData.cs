/*
 * A serialized record of one build: target version, stage, date string, increment, scheme, scene
 * list and output path, all read-only from outside except the increment. buildVersion composes
 * these into a label. Both scene-list properties return copies, so callers cannot change the
 * stored list.
 */
using MiniJSON;
using VelveZo;
using VelveZo.Builds;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BuildData
{
    [SerializeField][HideInInspector]
    private BuildStage _stage;
    public string targetVersion { get { return _targetVersion; } }
    [SerializeField][HideInInspector]
    private string _targetVersion = "0.0.1";
    public BuildStage buildStage { get { return _stage; } }
    [SerializeField][HideInInspector]
    private string _stringDate = "00000000";
    public string stringDate { get { return _stringDate; } }
    /// <summary>
    /// Public, unlike the other fields, so GetArchiveName reads it directly.
    /// </summary>
    [SerializeField][HideInInspector]
    public int _increment = 0;
    public int increment { get { return _increment; } }
    [SerializeField][HideInInspector]
    private BuildScheme _schemeUsed;
    public BuildScheme scheme { get { return _schemeUsed; } }
    [SerializeField][HideInInspector]
    private List<string> _sceneStrings = new List<string>();
    [SerializeField][HideInInspector]
    private string _buildPath = string.Empty;
    public string buildPath { get { return _buildPath; } }
    /// <summary>
    /// Same contents as sceneList, returned as a fresh copy.
    /// </summary>
    public List<string> outOfDateSceneList { get { return new List<string>(_sceneStrings); } }

    /// <summary>
    /// Example with target 1.2.0, date string D and increment 7: Dev gives 1.2.0_D_007, Alpha
    /// 1.2.0aD_007, Beta 1.2.0bD_007, and Final gives 1.2.0f7, with no date and no zero padding.
    /// Other stages give the bare target version.
    /// </summary>
    public string buildVersion
    {
        get
        {
            string s = _targetVersion;

            switch(_stage)
            {
                case BuildStage.Dev:
                    s = s + "_" + _stringDate + "_" + _increment.ToString("D3");
                    break;
                case BuildStage.Alpha:
                    s = s + "a" + _stringDate + "_" + _increment.ToString("D3");
                    break;
                case BuildStage.Beta:
                    s = s + "b" + _stringDate + "_" + _increment.ToString("D3");
                    break;
                case BuildStage.Final:
                    s = s + "f" + _increment.ToString();
                    break;
				default:
					break;
            }

            return s;
        }
    }

    public List<string> sceneList
    {
        get
        {
            return new List<string>(_sceneStrings);
        }
    }

}
