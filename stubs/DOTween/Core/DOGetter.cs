// Stand-in for DOTween's DOGetter (DG.Tweening.Core, Demigiant): reads the value a tween starts from.
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
}
