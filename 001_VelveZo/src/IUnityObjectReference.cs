/// <summary>
/// Hands out integer ids for Unity objects so that JSON data can refer to them by number.
/// </summary>
public interface IUnityObjectReference
{
    int AddObjectReference(UnityEngine.Object obj);
    UnityEngine.Object GetObjectReference(int id);
}
