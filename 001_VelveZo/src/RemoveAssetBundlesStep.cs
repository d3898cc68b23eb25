using VelveZo.Builds;

/// <summary>
/// An order of -75 lists this entry ahead of default-ordered items in the create menu.
/// </summary>
[UnityEngine.CreateAssetMenu(menuName = "VelveZo/Build/Remove Asset Bundles Step", order = -75)]
public class RemoveAssetBundlesStep : BuildStep
{
    public override bool Execute(BuildData data, BuildScheme scheme)
    {
        return false;
    }
}
