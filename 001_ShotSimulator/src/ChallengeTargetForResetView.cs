using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// In the hunts (scene GameChallenge) there is no target board to aim at while the view is
/// recentred, so a marker is shown for as long as the AutoResetView counts down.
/// </summary>
public class ChallengeTargetForResetView : MonoBehaviour
{
    public static void Show()
    {
        if (SceneManager.GetActiveScene().name != "GameChallenge")
        {
            return;
        }
        Instantiate(Resources.Load<GameObject>("Prefabs/Views/ChallengeTargetForResetView"));
    }

    void Update()
    {
        if (!AutoResetView.ins)
        {
            Destroy(gameObject);
        }
    }
}
