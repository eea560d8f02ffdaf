// Stand-in for Unity's UnityEngine.UI (uGUI): src imports the namespace but uses none of its
// types, so it holds only this internal marker that makes the namespace exist.
namespace UnityEngine.UI
{
    internal static class Namespace
    {
    }
}
