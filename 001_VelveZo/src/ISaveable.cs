/// <summary>
/// Anything SaveUtility keeps in a profile, stored under the name it was registered with.
/// </summary>
public interface ISaveable
{
	string SaveStateToJSON();
	void LoadStateFromJSON(string json);
	void ResetState();
}
