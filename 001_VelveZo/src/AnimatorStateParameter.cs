/// <summary>
/// The name of a state of the character's Animator.
/// </summary>
public class AnimatorStateParameter : StringParameter
{
    public AnimatorStateParameter(string paramName, string val) : base(paramName, val ?? "") {

    }
}
