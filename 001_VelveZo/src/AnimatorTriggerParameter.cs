/// <summary>
/// The name of a trigger parameter of the character's Animator.
/// </summary>
public class AnimatorTriggerParameter : StringParameter
{
    public AnimatorTriggerParameter(string paramName, string val) : base(paramName, val ?? "") {

    }
}
