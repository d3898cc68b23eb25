/// <summary>
/// A character id, one of the CharacterDatabase entries.
/// </summary>
public class CharacterSelectionParameter : StringParameter
{
    public CharacterSelectionParameter(string paramName, string val) : base(paramName, val ?? "") {

    }
}
