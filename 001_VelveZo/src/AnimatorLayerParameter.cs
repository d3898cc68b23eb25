/// <summary>
/// The name of a layer of the character's Animator.
/// </summary>
public class AnimatorLayerParameter : StringParameter
{
    public AnimatorLayerParameter(string paramName, string val) : base(paramName, val ?? "") {

    }
}
