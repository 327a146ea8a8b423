/*
 * Runs a wolf hunt in which the player has hit points. SetLevel picks a list of wolf types, and
 * wolves spawn one at a time, either when a countdown expires or as soon as none are left alive.
 * Wolves that attack from within 3 m horizontally lower hp and play a hurt tween. When hp reaches
 * zero, either onHpZero runs or game over is announced 1 s later.
 */
using System.Collections.Generic;
using DG.Tweening;
using VelnoVel;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class WolfHuntGameMode : ChallengeGameMode {
	/// <summary>
	/// Wolf type for each spawn in order: type 1 gets 5 hp and type 2 gets 8.
	/// </summary>
	int[] animalCreateList;
	int animalCreateIndex;

	/// <summary>
	/// The next wolf's spawn distance, which grows by plusCreateDistance after each spawn.
	/// </summary>
	float baseCreateDistance = 25;
	float plusCreateDistance;


	public bool banCreateAnimal;
	bool canStartCreateAniaml;
	float createAnimalCountDownDefault = 30;
	/// <summary>
	/// Starts at 0, so the first Update after SetLevel spawns a wolf immediately.
	/// </summary>
	float createAnimalCountDown;
	public int hp = 20;
	public int hpMax = 20;
	public System.Action onHpZero;
	public System.Action onHurtEffect;

	public WolfHuntGameMode(GameMgr gameMgr) : base(gameMgr) {
		animalTypeID = 2;
		animalPrefab = animalsBaseT.Find("Wolf").gameObject;
		// 30*60*10 = 18000 seconds on the clock.
		time = 30 * 60 * 10;
		arrowCount = 10000;
        BanBowReady();
	}

	public override void Start() {
		UnbanBowReady();
		GameMgr.ins.transform.Find("WolfActGrid").gameObject.SetActive(true);
		if (nextLevel != null) {
			SetLevel(int.Parse(nextLevel));
			AddHuntGameView();
		}
		else {
			AddSelectLevelView();
		}
	}

	/// <summary>
	/// Levels other than 1–5 leave the spawn list unchanged, but spawning is enabled in every case.
	/// </summary>
	public override void SetLevel(int level) {
		currentlevel = level;
		if (level == 1) {
			animalCreateList = new int[] { 1, 1 };
		}
		else if (level == 2) {
			animalCreateList = new int[] { 1, 1, 1, 1 };
		}
		else if (level == 3) {
			animalCreateList = new int[] { 2, 2 };
		}
		else if (level == 4) {
			animalCreateList = new int[] { 1, 1, 2, 2 };
		}
		else if (level == 5) {
			animalCreateList = new int[] { 1, 1, 1, 1, 2, 2, 2, 2 };
		}
		if (animalCreateList != null) {
			animalCountMax = animalCount = animalCreateList.Length;
		}

		canStartCreateAniaml = true;
	}

	/// <summary>
	/// The forward offset is turned by a random angle of ±14° around Y. The uid is read after the
	/// index increments, so the first wolf gets uid 2.
	/// </summary>
	void CreateAnimal() {
		if (banCreateAnimal) {
			return;
		}
		if (animalCreateIndex >= animalCreateList.Length) {
			return;
		}
		int type = animalCreateList[animalCreateIndex++];
		float distance = baseCreateDistance;
		baseCreateDistance += plusCreateDistance;
		Vector3 shift = animalsBaseT.forward * distance;
		shift = Quaternion.AngleAxis(Random.Range(-14f, 14f), Vector3.up) * shift;
		Vector3 pos = animalsBaseT.position + shift;
		GameObject go = GameObject.Instantiate(animalPrefab, pos, Quaternion.identity, animalsBaseT);
		go.SetActive(true);
		var wolf = go.GetComponent<Wolf>();
		WolfActGrid.ins.areaMatrix.occupyPos(pos, wolf);
		wolf.transform.position = pos;
		wolf.hp = type == 1 ? 5 : 8;
		wolf.onlineHandler.uid = animalCreateIndex + 1;
		wolf.ChangeColorByType(type);
		wolf.RotateByWorldY(Random.value * 360);
		// A death spawns the next wolf right away only if none are left alive.
		wolf.onDie += (Wolf wf) => {
			animalCount--;
			animalSet.Remove(wf);
			CreateAnimalIgnoreAndClearCountDown();
		};
		wolf.onAttack += OnAttacked;
		animalSet.Add(wolf);





	}

	public override void Update() {
		base.Update();
		CheckAutoCreateAnimalByUpdate(Time.deltaTime);
	}

	public void CheckAutoCreateAnimalByUpdate(float dt) {
		if (!gameMgr.gameOver && canStartCreateAniaml) {
			createAnimalCountDown -= dt;
			if (createAnimalCountDown <= 0) {
				createAnimalCountDown = createAnimalCountDownDefault;
				CreateAnimal();
			}
		}
	}

	void CreateAnimalIgnoreAndClearCountDown() {
		if (animalSet.Count == 0) {
			createAnimalCountDown = createAnimalCountDownDefault;
			CreateAnimal();
		}
	}

	/// <summary>
	/// Heights are zeroed, so only horizontal distance counts. A wolf at (2,0,2) relative to the
	/// hunter is about 2.83 m away and does damage; one at (3,0,1) is about 3.16 m away and is
	/// ignored.
	/// </summary>
	public void OnAttacked(Wolf wolf, int hurtValue) {
		if (hp <= 0) {
			return;
		}
		Vector3 wolfPos = wolf.transform.position;
		Vector3 hunterPos = hunterT.position;
		hunterPos.y = wolfPos.y = 0;
		if (Vector3.Distance(wolfPos, hunterPos) > 3) {
			return;
		}
		hp -= hurtValue;
		AudioMgr.ins.PlayAnimalEffect("man_injured", AudioMgr.GetAudioSource(gameMgr.gameObject));
		DoTweenHurt();
		onHurtEffect?.Invoke();
		if (hp <= 0) {
			hp = 0;
			if (onHpZero == null) {
				// Game over is announced after a one-second delay.
				Sequence seq = DOTween.Sequence();
				seq.AppendInterval(1);
				seq.AppendCallback(() => {

					AnnounceGameOver();
				});
			}
			else {
				onHpZero();
			}

		}
	}
	Sequence hurtSeq;
	float hurtTweenV1;
	/// <summary>
	/// Any running effect is completed first. Then the red overlay alpha goes 0→1 over 0.6 s with
	/// blur iterations ceil(v*3), up to 3, and back again. SetUpdate(true) makes it independent of
	/// timeScale.
	/// </summary>
	public void DoTweenHurt() {
		GameObject screenInjuredObject = gameMgr.transform.Find("ScreenInjured").gameObject;
		Image screenInjuredImage = screenInjuredObject.GetComponentInChildren<Image>();
		Color screenInjuredColor = new Color(1, 0.29411766f, 0.29411766f, 0);
		Blur blur = BowCamera.ins.transform.GetComponent<Blur>();
		if (hurtSeq != null) {
			if (hurtSeq.IsActive()) {
				hurtSeq.Complete();
			}
			hurtSeq = null;
		}

		hurtSeq = DOTween.Sequence();
		hurtSeq.AppendCallback(() => {
			hurtTweenV1 = 0;
			screenInjuredObject.SetActive(true);
			screenInjuredImage.color = screenInjuredColor;
			blur.enabled = true;
			blur.iterations = 0;
		});
		Tween toHurt = DOTween.To(() => hurtTweenV1, (value) => {
			hurtTweenV1 = value;
			blur.iterations = Mathf.CeilToInt(hurtTweenV1 * 3);
			screenInjuredColor.a = hurtTweenV1;
			screenInjuredImage.color = screenInjuredColor;
		}, 1, 0.6f);
		hurtSeq.Append(toHurt);
		//回复
		Tween toRestore = DOTween.To(() => hurtTweenV1, (value) => {
			hurtTweenV1 = value;
			blur.iterations = Mathf.CeilToInt(hurtTweenV1 * 3);
			screenInjuredColor.a = hurtTweenV1;
			screenInjuredImage.color = screenInjuredColor;
		}, 0, 0.6f);

		hurtSeq.Append(toRestore);
		//结束
		hurtSeq.AppendCallback(() => {
			hurtTweenV1 = 0;
			screenInjuredObject.SetActive(false);
			blur.enabled = false;
		});
		hurtSeq.SetUpdate(true);
	}

	/// <summary>
	/// Brings spawns closer to 15 m and shortens the spawn interval to 10 s.
	/// </summary>
	public void QuicklyCreateAnimalForDebug() {
		baseCreateDistance = 15;
		createAnimalCountDownDefault = 10;

	}
}
