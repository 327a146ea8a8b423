// Stand-in for DOTween's hidden runner component (DG.Tweening, Demigiant): its Update plays the tweens once a
// frame; when it is destroyed, the tweens are killed.
using UnityEngine;

namespace DG.Tweening
{
    public sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update();
        }

        // It goes only when the player ends, and its tweens with it.
        void OnDestroy()
        {
            DOTween.KillAll();
        }
    }
}
