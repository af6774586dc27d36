// Stand-in for UnityEngine.Assertions (Unity cannot be had here): a script imports the namespace and calls nothing in it.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
