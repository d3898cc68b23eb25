/*
 * A build step asset, creatable from the asset menu, holding a second build scheme; Execute
 * returns false for any input.
 */
using VelveZo.Builds;
using UnityEngine;

[UnityEngine.CreateAssetMenu(menuName = "VelveZo/Build/Update SSIC Web Controller", order = -75)]
public class UpdateSSICWebControllerBuildStep : BuildStep
{
    public BuildScheme secondaryBuildScheme;

    public override bool Execute(BuildData data, BuildScheme scheme)
    {
        return false;
    }
}
