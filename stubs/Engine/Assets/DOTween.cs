// Stands in for DOTween (DG.Tweening). The game's scripts import the namespace but call none of its
// members, so only the static entry class is here.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
