/// <summary>
/// A scene name.
/// </summary>
public class SceneSelectionParameter : StringParameter
{
    public SceneSelectionParameter(string paramName, string val) : base(paramName, val ?? "") {

    }
}
