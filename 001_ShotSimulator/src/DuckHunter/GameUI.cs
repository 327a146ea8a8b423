/*
 * Drives the DuckHunter in-game HUD and keeps itself in the static Instance. In Awake it wires the
 * buttons (which ones depends on platform and device mode), sets up the level slider and picks the
 * arrow or bullet ammo panel. Game logic then calls the public Render/Show/Handle methods to
 * update score, ammo, duck icons, floating hit scores and the start sequence, mostly through
 * DOTween animations. Several methods keep their running tween in a field or list and kill it
 * before starting another, so repeated calls don't stack animations.
 */
using DG.Tweening;

using ValsaNia;

using SRF;

using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



namespace DuckHunter
{
    public class GameUI : MonoBehaviour
    {
        [SerializeField] Text textScore;
        [SerializeField] Text textScoreBest;
        [SerializeField] Text textHitScore;
        [SerializeField] Button btnReset;
        [SerializeField] Button btnAim;
        [SerializeField] Button btnCrosshair;
        [SerializeField] Button btnBack;
        [SerializeField] Button btnCalibrationOffset;
        [SerializeField] RectTransform duckForGameStart;
        [SerializeField] GameObject textGameOver, textGameCompleted;
        [SerializeField] GameObject bottomBox;
        [SerializeField] Slider levelSlider;
        [SerializeField] Material outlight;

        /// <summary>
        /// Set in Awake; OnDestroy clears it only if it still points at this object, so a newer
        /// instance is never unset.
        /// </summary>
        public static GameUI Instance;
        /// <summary>
        /// Value currently shown in textScore, tweened toward each new score; it starts at 0, so
        /// the first render counts up from 0.
        /// </summary>
        int _renderHitScore;
        Tween _sequenceRenderHitScore;

        [SerializeField]
        private RectTransform arrowsRTF;
        [SerializeField]
        private RectTransform bulletRTF;
        /// <summary>
        /// Ammo panel chosen in Awake. RenderArrowCount treats child 0 as non-icon and children
        /// 1..n as the ammo icons.
        /// </summary>
        private RectTransform tempRTF;

        [SerializeField]
        private RectTransform duckCountRTF;
        /// <summary>
        /// Index of the last filled icon in duckCountRTF. It is incremented before GetChild, so the
        /// first hit uses child 1 and child 0 is never an icon.
        /// </summary>
        int _renderHitDuckCount;

        Sequence _sequenceShowTextHitScore;

        void Awake()
        {
            Instance = this;
            btnReset.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayBtn();
                SceneManager.LoadScene("DuckHunter");
            });

            // In standalone mode or on platform B none of the aim, crosshair or calibration
            // buttons are wired or shown.
            if (!CommonConfig.StandaloneModeOrPlatformB)
            {
                // A gun device or an infrared connection gets the crosshair toggle and calibration
                // button; any other setup gets the aim button with long-press support.
                if (GlobalData.MyDeviceMode == DeviceMode.Gun || (BluetoothAim.ins && BluetoothAim.ins.isMainConnectToInfraredDevice()))
                {
                    btnCrosshair.gameObject.SetActive(true);
                    // Without InfraredDemo the crosshair counts as shown. The outlight material on
                    // the button marks the shown state.
                    bool crossHairShow = InfraredDemo._ins ? InfraredDemo._ins.bInitCrosshairShow() : true;
                    Image crossHairImage = btnCrosshair.GetComponentInChildren<Image>();
                    crossHairImage.material = crossHairShow ? outlight : null;
                    btnCrosshair.onClick.AddListener(() =>
                    {
                        AudioManager.Instance.PlayBtn();
                        // Flips the crosshair's show state, stores it in InfraredDemo when
                        // present, and mirrors it on the button material.
                        bool onlyShow = !CrossHair.Instance.GetOnlyShow();
                        CrossHair.Instance.SetOnlyShow(onlyShow);
                        if (InfraredDemo._ins)
                        {
                            InfraredDemo._ins.setCrosshairValue(onlyShow);
                        }

                        if (onlyShow)
                        {
                            crossHairImage.material = outlight;
                        }
                        else
                        {
                            crossHairImage.material = null;
                        }
                    });

                    btnCalibrationOffset.gameObject.SetActive(true);
                    btnCalibrationOffset.onClick.AddListener(() =>
                    {
                        AudioMgr.ins.PlayBtn();
                        ValsaNiaController.Instance.ResetAim();
                    });
                }
                else
                {
                    btnAim.gameObject.SetActive(true);
                    btnAim.onClick.AddListener(() =>
                    {
                        // A click that ends a long press is ignored, so a long press runs only the
                        // onLongPress handler below. The monitor is added further down in Awake,
                        // before any click can arrive.
                        if (btnAim.GetComponent<LongPressMonitor>().isLongPress)
                        {
                            return;
                        }

                        AudioManager.Instance.PlayBtn();
                        ValsaNiaController.Instance.ResetAim();
                    });
                    btnAim.gameObject.AddComponent<LongPressMonitor>().onLongPress += () =>
                    {
                        AudioManager.Instance.PlayBtn();
                        if (SB_EventSystem.ins)
                        {
                            SB_EventSystem.ins.AwakenSimulateMouse();
                        }
                    };
                }
            }

            btnBack.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayBtn();
                Debug.Log("野鸭btnBack上传的积分：");
                GameManager.Instance.onUploadScore();
                // The score is uploaded first; the Home scene loads only when the result view
                // invokes its callback.
                GameManager.Instance.userGameAnalyse1.showResultView(() => { SceneManager.LoadScene("Home"); });
            });

            // The slider is initialised before the listener is attached, and SetValueWithoutNotify
            // also keeps OnLevelSliderUpdate from firing during setup.
            InitLevelSlider();
            this.levelSlider.onValueChanged.AddListener(OnLevelSliderUpdate);

            // Archery shows the arrow panel; every other device mode shows the bullet panel.
            tempRTF = GlobalData.MyDeviceMode == DeviceMode.Archery ? arrowsRTF : bulletRTF;
            tempRTF.gameObject.SetActive(true);

        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }

            // KillAll stops every DOTween tween in the app, not just the ones this HUD started.
            DOTween.KillAll();
        }

        // Update is called once per frame
        void Update()
        {
            if (!GameManager.Instance) return;
        }

        void InitLevelSlider()
        {
            RenderLevelSliderText();
            this.levelSlider.SetValueWithoutNotify(GameManager.Instance.level);
        }

        void OnLevelSliderUpdate(float v)
        {
            // The float slider value is truncated to an int and written to both the current level
            // and GameManager.DefaultLevel.
            GameManager.DefaultLevel = GameManager.Instance.level = (int)v;
            RenderLevelSliderText();
        }

        void RenderLevelSliderText()
        {
            // Needs a child named "Text" carrying TextAutoLanguage2; the level is passed as its
            // format argument.
            var text = levelSlider.transform.Find("Text").GetComponent<TextAutoLanguage2>();
            text.textFormatArgs = new object[] { GameManager.Instance.level };
            text.ApplyToText();
        }

        public void RenderHitScore(int score, int bestScore)
        {
            if (!GameManager.Instance) return;

            // The previous count tween is killed so two tweens never write textScore at once. The
            // new one starts from the shown value: if 40 is showing and score is 70, it counts
            // 40→70 over 0.5 s.
            if (_sequenceRenderHitScore != null)
            {
                _sequenceRenderHitScore.Kill();
                _sequenceRenderHitScore = null;
            }
            _sequenceRenderHitScore = DOTween.To(() => { return _renderHitScore; }, v =>
             {
                 _renderHitScore = v;
                 textScore.text = _renderHitScore.ToString();
             }, score, 0.5f);

            // The best score is shown only when positive. Nothing in this method hides it again.
            if (bestScore > 0)
            {
                textScoreBest.gameObject.SetActive(true);
                var text = textScoreBest.GetComponent<TextAutoLanguage2>();
                text.textFormatArgs = new object[] { bestScore };
                text.ApplyToText();
            }
        }

        public bool CheckHitDuckForGameStart(Vector2 screenPosition)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(duckForGameStart, screenPosition);
        }

        public void HandleGameStart(System.Action callback, bool startImmediate)
        {
            // Immediate start hides the start text and runs the finish step at once. Otherwise the
            // text fades and the start duck slides to x = 1.125 × Screen.width (2160 on a
            // 1920-wide screen) over 1 s before the finish step runs.
            if (startImmediate)
            {
                TextGameScreenCenter.Instance.ShowText(TextGameScreenCenter.TextName.GAME_START_HIDE);
            }
            else
            {
                TextGameScreenCenter.Instance.ShowText(TextGameScreenCenter.TextName.GAME_START_FADEOUT);
            }
            // Reveals the bottom HUD, hides the start duck and level slider, then runs the
            // caller's callback if one was given.
            TweenCallback tmpCallback = () =>
            {
                bottomBox.SetActive(true);
                duckForGameStart.gameObject.SetActive(false);
                levelSlider.gameObject.SetActive(false);
                if (callback != null)
                {
                    callback();
                }
            };
            if (startImmediate)
            {
                tmpCallback.Invoke();
            }
            else
            {
                var sequence = DOTween.Sequence();
                sequence.Append(duckForGameStart.transform.DOMoveX(Screen.width * 1.125f, 1f));
                sequence.AppendCallback(tmpCallback);
            }
        }

        /// <summary>
        /// Infinite blink loops started when ammo reaches zero; kept so the next count update can
        /// kill them.
        /// </summary>
        List<Sequence> arrowsFadeSeqList = new List<Sequence>();
        public void RenderArrowCount(int count)
        {
            // If ammo is already empty and blinking, a repeated zero returns early so the blink
            // isn't restarted.
            if (count == 0 && arrowsFadeSeqList.Count > 0)
            {
                return;
            }

            // Kills every running blink before the icons are reset to white.
            if (arrowsFadeSeqList.Count > 0)
            {
                for (int i = arrowsFadeSeqList.Count - 1; i >= 0; i--)
                {
                    var tmpSequence = arrowsFadeSeqList[i];
                    arrowsFadeSeqList.RemoveAt(i);
                    tmpSequence.Kill();
                }
            }
            // Icon i is visible when i <= count. For example, count 3 shows children 1–3 and hides
            // the rest.
            for (int i = 1; i < tempRTF.childCount; i++)
            {
                RectTransform rtf = tempRTF.GetChild(i) as RectTransform;
                Image img = rtf.GetComponent<Image>();
                img.color = Color.white;
                rtf.gameObject.SetActive(i <= count);
                // At zero ammo the first three icons are forced visible. Every icon from child 1
                // gets an endless loop that fades to half alpha in 0.2 s, then snaps back to full.
                if (count == 0)
                {
                    if (i <= 3)
                    {
                        rtf.gameObject.SetActive(true);
                    }
                    var sequence = DOTween.Sequence();
                    arrowsFadeSeqList.Add(sequence);
                    sequence.Append(img.DOFade(0.5f, 0.2f));
                    sequence.Append(img.DOFade(1f, 0));
                    sequence.SetLoops(-1);
                }

            }
        }

        List<Sequence> _duckIconListSequences = new List<Sequence>();
        public void RenderHitDuckCount(int duckType)
        {
            // A positive duckType fills the next icon with the sprite loaded from Resources at
            // "DuckHunter/Textures/Icons/Duck" plus the type number.
            if (duckType > 0)
            {
                _renderHitDuckCount++;
                RectTransform rtf = duckCountRTF.GetChild(_renderHitDuckCount) as RectTransform;
                var img = rtf.GetComponent<Image>();
                img.sprite = Resources.Load<Sprite>("DuckHunter/Textures/Icons/Duck" + duckType);
            }
            else if (duckType == 0)
            {
                _renderHitDuckCount++;
                RectTransform rtf = duckCountRTF.GetChild(_renderHitDuckCount) as RectTransform;
                var iconIMG = rtf.GetComponent<Image>();
                var sequence = DOTween.Sequence();
                // Existing blinks restart at the same moment the new one starts, so all blinking
                // icons stay in step.
                _duckIconListSequences.ForEach((Sequence s) =>
                {
                    s.Restart(true, -1);
                });
                _duckIconListSequences.Add(sequence);
                // Each loop first resets alpha to 1, then fades to 0.2 in 0.2 s and snaps back.
                sequence.AppendCallback(() =>
                {
                    var color = iconIMG.color;
                    color.a = 1f;
                    iconIMG.color = color;
                });//还原初始颜色;
                sequence.Append(iconIMG.DOFade(0.2f, 0.2f));
                sequence.Append(iconIMG.DOFade(1f, 0));
                sequence.SetLoops(-1);
            }
            else
            {
                // A negative duckType kills the tracked blinks and sets every icon from child 1
                // blinking between alpha 0.5 and 1.
                _duckIconListSequences.ForEach((Sequence s) =>
                {
                    s.Kill();
                });
                for (int i = 1; i < duckCountRTF.childCount; i++)
                {
                    RectTransform rtf = duckCountRTF.GetChild(i) as RectTransform;
                    var sequence = DOTween.Sequence();

                    var iconIMG = rtf.GetComponent<Image>();

                    var color = iconIMG.color;
                    color.a = 1f;
                    iconIMG.color = color;
                    sequence.Append(iconIMG.DOFade(0.5f, 0.2f));
                    sequence.Append(iconIMG.DOFade(1f, 0));
                    sequence.SetLoops(-1);
                }
            }
        }

        public void ShowTextHitScore(int score, Vector2 screenPosition)
        {
            // There is a single floating label, so a new hit kills the running sequence and
            // restarts it at the new position.
            if (_sequenceShowTextHitScore != null)
            {
                _sequenceShowTextHitScore.Kill();
                _sequenceShowTextHitScore = null;
            }
            textHitScore.gameObject.SetActive(true);
            textHitScore.text = score.ToString();
            textHitScore.transform.position = screenPosition;
            // Timeline: alpha 0.8 instantly, rise 100 local units over 0.5 s, hold 1.5 s, fade out
            // over 0.5 s, then deactivate (2.5 s in total).
            _sequenceShowTextHitScore = DOTween.Sequence();
            _sequenceShowTextHitScore.Append(textHitScore.DOFade(0.8f, 0));
            // Read after the move to screenPosition, so the rise is relative to the hit point.
            float oriY = textHitScore.transform.localPosition.y;
            _sequenceShowTextHitScore.Append(textHitScore.transform.DOLocalMoveY(oriY + 100, 0.5f));
            _sequenceShowTextHitScore.AppendInterval(1.5f);
            _sequenceShowTextHitScore.Append(textHitScore.DOFade(0, 0.5f));
            _sequenceShowTextHitScore.AppendCallback(() =>
            {
                textHitScore.gameObject.SetActive(false);
            });
        }


        [SerializeField]
        private Text textLevel;
        public void RenderLevel(int level)
        {
            // textLevel must carry TextAutoLanguage2; the level is passed as its format argument.
            var text = textLevel.GetComponent<TextAutoLanguage2>();
            text.textFormatArgs = new object[] { level };
            text.ApplyToText();
        }


        [SerializeField]
        private RectTransform arrowBox;
        public void AddArrowOnScreen(Vector2 screenPosition)
        {
            // The template is picked by the DeviceMode's integer value, so arrowBox needs one
            // template child per mode, in enum order. Each clone stays 2.5 s, fades over 0.5 s,
            // then is destroyed.
            var go = Instantiate(arrowBox.GetChild((int)GlobalData.MyDeviceMode).gameObject, arrowBox);
            var transform = go.transform;
            transform.position = screenPosition;
            transform.gameObject.SetActive(true);
            var img = transform.GetComponent<Image>();

            var sequence = DOTween.Sequence();
            sequence.AppendInterval(2.5f);
            sequence.Append(img.DOFade(0, 0.5f));
            sequence.AppendCallback(() =>
            {
                Destroy(go);
            });
        }
    }
}
