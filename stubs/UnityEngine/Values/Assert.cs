// Stand-in for Unity's UnityEngine.Assertions: the tree only imports the namespace, so it holds one empty type.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
