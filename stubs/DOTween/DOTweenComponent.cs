// Stand-in for DOTween's hidden runner component (DG.Tweening, Demigiant): its Update plays the tweens once a
// frame.
using UnityEngine;

namespace DG.Tweening
{
    public sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update();
        }
    }
}
