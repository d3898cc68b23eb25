/*
 * A singleton asset holding build settings: output folder, version parts, stage, temporary paths
 * and the stored BuildData. The name, scene list, scheme and define properties all pass through to
 * that BuildData and its scheme. main loads the asset on first use through SingletonAsset.
 */
using MiniJSON;
using VelveZo;
using VelveZo.Builds;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildManager : SingletonAsset
{
    private static BuildManager _main;
    public static BuildManager main
    {
        get
        {
            // Loads the asset from Resources or an asset bundle on first access, then returns the
            // cached instance.
            return getMain<BuildManager>(ref _main);
        }
    }

    public string buildsParentFolder = "C:/";
    public int majorVersion = 0;
    public int minorVersion = 0;
    public int revision = 0;
    public BuildStage stage;
    public string tempBuildPath { get; set; }
    public string tempArchivePath { get; set; }
    [SerializeField][HideInInspector]
    private BuildData _buildData;

    public string fullVersionName { get { return _buildData.buildVersion; } }
    /// <summary>
    /// A copy, so edits to the returned list leave the scheme unchanged.
    /// </summary>
    public List<string> customDefines { get { return new List<string>(_buildData.scheme.defines); } }
    public string schemeName { get { return _buildData.scheme.name; } }
    public List<string> sceneList { get { return _buildData.sceneList; } }
    public BuildScheme scheme { get { return _buildData.scheme; } }

    public Version version
    {
        get
        {
            return new Version(majorVersion, minorVersion, revision);
        }
        set
        {
            majorVersion = value.Major;
            minorVersion = value.Minor;
            // Version.Build is -1 for a two-part Version, which is stored as revision 0.
            revision = Math.Max(value.Build, 0);
        }
    }

    /// <summary>
    /// Example: product P, scheme S, target 1.0.0, date string D and increment 5 give
    /// P_S_1.0.0_D_005.
    /// </summary>
    public static string GetArchiveName(BuildData data)
    {
        return Application.productName + "_" + data.scheme.name + "_" + data.targetVersion + "_"
            + data.stringDate + "_" + data._increment.ToString("D3");

    }
}
