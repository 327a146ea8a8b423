/*
 * Builds a five-level select screen from the player's saved challenge progress for the current
 * game type, and starts the chosen level. Start reads the passed level once. For each child Level1
 * to Level5 it picks one of three icons and wires a click handler. That handler sets the level on
 * the current ChallengeGameMode, asks it to add the hunt view and destroys this screen. The locker
 * registrations made in Awake and Start are undone in OnDestroy.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HuntGameSelectLevelView : MonoBehaviour
{
    void Awake()
    {
        SimulateMouseController.ins?.AddOpenLocker(this);
    }

    bool bPlayStartAudio;
    void Start()
    {
        GameMgr.ins.addLockerForGamePause(this);

        int passLevel = LoginMgr.myUserInfo.GetChallengeLevelPass(GameMgr.gameType);

        for (int i = 1; i <= 5; i++)
        {
            var levelButton = transform.Find("Level" + i);
            // Copied on each pass because every lambda shares the single for variable i; without
            // the copy, every button would see i's final value of 6.
            var levelRecord = i;

            // Example: with passLevel 2, levels 1-2 show passed, 3 shows the avatar and 4-5 show
            // locked; a tap on a locked level only plays the click sound.
            bool noPass = levelRecord > passLevel + 1;

            levelButton.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                AudioMgr.ins.PlayBtn();

                if (noPass) return;

                ChallengeGameMode gameMode = (ChallengeGameMode)GameMgr.ins.gameMode;
                gameMode.SetLevel(levelRecord);

                gameMode.AddHuntGameView();

                Destroy(gameObject);

                AudioMgr.ins.PlayStartAudioByGameType();
            });

            levelButton.Find("Icon0").gameObject.SetActive(noPass);
            levelButton.Find("Icon1").gameObject.SetActive(passLevel >= levelRecord);
            levelButton.Find("Icon2").gameObject.SetActive(levelRecord == passLevel + 1);

            if (levelButton.Find("Icon2").gameObject.activeSelf)
            {
                RoleMgr.SetAvatarToImage(
                    levelButton.Find("Icon2").GetComponent<UnityEngine.UI.Image>(),
                    LoginMgr.myUserInfo.avatarID,
                    LoginMgr.myUserInfo.avatarUrl);
            }
        }
    }

    private void OnDestroy()
    {
        if (GameMgr.ins) GameMgr.ins.removeLockerForGamePause(this);
        SimulateMouseController.ins?.RemoveOpenLocker(this);
    }

    public void OnClick_Back()
    {
        GameAssistUI.ins.onBtnBack();
    }

}
