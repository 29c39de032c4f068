// Stands in for Unity Analytics (UnityEngine.Analytics). The game's scripts import the namespace but call
// none of its members, so only the static entry class is here; it sends nothing.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
    }
}
