/// <summary>
/// The spawnPointName of a PlayerSpawnPoint in the scene being loaded.
/// </summary>
public class SpawnPointSelectionParameter : StringParameter
{
    public SpawnPointSelectionParameter(string paramName, string val) : base(paramName, val ?? "") {

    }
}
