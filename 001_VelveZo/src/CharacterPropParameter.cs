/// <summary>
/// The name of one of the character's CharacterProps.
/// </summary>
public class CharacterPropParameter : StringParameter
{
    public CharacterPropParameter(string paramName, string val) : base(paramName, val ?? "") {

    }
}
