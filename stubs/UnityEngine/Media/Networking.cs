// Stand-in for Unity's UnityEngine.Networking: the tree only imports the namespace, so it holds one empty type.
namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
