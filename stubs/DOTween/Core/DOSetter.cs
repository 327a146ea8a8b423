// Stand-in for DOTween's DOSetter (DG.Tweening.Core, Demigiant): writes the tweened value.
namespace DG.Tweening.Core
{
    public delegate void DOSetter<in T>(T pNewValue);
}
