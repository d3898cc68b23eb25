/// <summary>
/// The name of a dialog package.
/// </summary>
public class PackageSelectionParameter : StringParameter
{
    public PackageSelectionParameter(string paramName, string val) : base(paramName, val ?? "") {

    }
}
