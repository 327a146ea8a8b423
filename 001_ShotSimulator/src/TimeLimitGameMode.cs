/*
 * Runs a single-player, time-limited target round. The constructor registers the target, adds the
 * game view and locks the bow. Start unlocks the bow and either reuses the stored distance on a
 * retry or shows the distance picker. Hits add to the score, Update counts 60 seconds down and
 * then stops the game with a settle view, and Settle converts the score to stars and stores the
 * best score per distance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class TimeLimitGameMode : GameMode {
    /// <summary>
    /// Incremented on every construction. When it equals insCountWillTryAgain, Start skips the
    /// picker and reapplies the static distance.
    /// </summary>
    public static int insCount;
    public static int insCountWillTryAgain;

    public static int[] distanceCanSelected = new int[] { 10, 20, 30, 50, 70 };
    /// <summary>
    /// Static, so the chosen distance carries over to the next instance.
    /// </summary>
    public static int distance = 10;

	public float score;
	int oneStarScore = 10;
	float time = 60;
	TargetBody targetBody;

	public Action onHitTargetEvent;

	public TimeLimitGameMode(GameMgr gameMgr) : base(gameMgr) {
		insCount++;

		targetBody = GameObject.Find("GameArea/TargetObject/TargetBody").GetComponent<TargetBody>();
		GameObject.FindObjectOfType<ArmBow>().validTargets.Add(targetBody);

		//添加界面
		GameObject.Instantiate(
			Resources.Load<GameObject>("Prefabs/Views/TimeLimitGameView")
		);

		BanBowReady();
	}

	public override void Start() {
		UnbanBowReady();

        if (insCount == insCountWillTryAgain) {
            ConfirmSelectedTargetDistance();
        }
        else {
			if (GameMgr.bShowDistance) {
				GameObject.Instantiate(
					Resources.Load<GameObject>("Prefabs/Views/TimeLimitGameDistanceSelectView")
				);
			}
        }
    }

    public void ConfirmSelectedTargetDistance() {
        targetBody.SetDistance(distance);
        TargetView.ins.Show(true);
        gameMgr.StartCoroutine(RenderHighestScoreByDistance());
    }

    /// <summary>
    /// Waits two frames, then renders only if the view instance exists.
    /// </summary>
    IEnumerator RenderHighestScoreByDistance() {
        yield return null;
        yield return null;
        if (TimeLimitGameView.ins) {
            TimeLimitGameView.ins.RenderHighestScoreByDistance(distance);
        }
    }

    /// <summary>
    /// A zero-score hit is still added and shown, but it doesn't start the navigation check.
    /// </summary>
    public override void HitTarget(float score) {
		this.score += score;

		HitTargetNumber.Create(score);

		onHitTargetEvent?.Invoke();

		if (score != 0f)
			gameMgr.StartCoroutine(NavDeviceView());
	}

    /// <summary>
    /// After 1 s, and only when bNavBack is set: if a guider exists and is at Finish, the flag is
    /// cleared, a pref is saved and Home loads. With no guider, Home opens DeviceView. An
    /// unfinished guider leaves everything unchanged.
    /// </summary>
    IEnumerator NavDeviceView()
    {
        yield return new WaitForSeconds(1f);
        if (GameMgr.bNavBack)
        {
            InfraredGuider infraredGuider = GameObject.FindObjectOfType<InfraredGuider>();
            if (infraredGuider != null)
            {
                if (infraredGuider.mTipStep == TipStep.Finish)
                {
                    GameMgr.bNavBack = false;

                    PlayerPrefs.SetInt(BluetoothAim.ins.GetInfraredGuiderKey(), 1);

                    SceneManager.LoadScene("Home");
                }
            }
            else
            {
                GameMgr.bNavBack = false;

                HomeView.bOpenOtherView = true;
                HomeView.openName = "DeviceView";

                SceneManager.LoadScene("Home");
            }
        }
    }

    public override bool DoNextShoot() {
		return !GameMgr.ins.gameOver;
	}
    /// <summary>
    /// Stars are floor(score/10), so a score of 37 gives 3. The stored best for the distance is
    /// replaced only by a strictly higher score.
    /// </summary>
    public override object[] Settle() {
        int starNumber = Mathf.FloorToInt(score / oneStarScore);
        float oldScore = 0;
        string distanceID = distance.ToString();
        if (LoginMgr.myUserInfo.timeLimitGameScores.ContainsKey(distanceID))
        {
            oldScore = LoginMgr.myUserInfo.timeLimitGameScores[distanceID];
        }
        if (score > oldScore)
        {
            LoginMgr.myUserInfo.timeLimitGameScores.Remove(distanceID);
            LoginMgr.myUserInfo.timeLimitGameScores.Add(distanceID, score);
            LoginMgr.myUserInfo.Save();
        }
        return new object[] { starNumber, this.score };
	}


	public override void Update() {
		if (gameMgr.gameOver || pauseTimeCounting) {
			return;
		}
		if (GameMgr.turnOffTimer) {
			return;
		}
		// Once NumberOfShotsFired reports true, time is set to 0, and the following frame ends the
		// game.
		if (time > 0) {
			// In solo training mode the clock stays frozen.
			if (GlobalData.pkMatchType != PKMatchType.None || !UserSettings.ins.trainMode) {
				time -= Time.deltaTime;
			}

			if (Billboard.ins && Billboard.ins.bulletManager.NumberOfShotsFired())
				time = 0;
		}
		else {
			time = 0;

			gameMgr.StopGame();
			GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Views/TimeLimitGameSettleView"));
		}
	}

	/// <summary>
	/// Rounds up and pads to two digits, so 65.2 s becomes 66, which is shown as "01 : 06". Note
	/// that t += 0 appends the character "0".
	/// </summary>
	public string GetTimeStr() {
		int currentTime = Mathf.CeilToInt(time);
		string t = "";
		int minute = currentTime / 60;
		if (minute < 10) {
			t += 0;
		}
		t += minute;
		t += " : ";
		int second = currentTime % 60;
		if (second < 10) {
			t += 0;
		}
		t += second;
		return t;
	}
}
