// Stand-in for Unity's UnityEngine.SocialPlatforms (the Social API): src imports the namespace
// (OBRIFENSigninScreen04.cs) but uses none of its types, so it holds only this internal marker
// that makes the namespace exist.
namespace UnityEngine.SocialPlatforms
{
    internal static class Namespace
    {
    }
}
