// Stand-in for DOTween's TweenCallback (DG.Tweening, Demigiant): a callback without parameters.
namespace DG.Tweening
{
    public delegate void TweenCallback();
}
