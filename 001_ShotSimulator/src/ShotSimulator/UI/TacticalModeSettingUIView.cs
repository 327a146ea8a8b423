/*
 * Counts down on screen from 10 to 0, one second per number, then resets the aim, waits two more
 * seconds and hides itself, about 13 seconds in all. A new countdown coroutine starts on every
 * show.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProjectBase.UI;
using ShotSimulator.Train.Info;
using ShotSimulator.Train;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace ShotSimulator.UI
{
    /// <summary>
    /// 战术模式倒计时界面
    /// </summary>
    public class TacticalModeSettingUIView : BaseUIView
    {
        public Text CountdownText;

        protected override void OnShowCallBack()
        {
            base.OnShowCallBack();
            StartCoroutine(StartCountdown());
        }
        IEnumerator StartCountdown()
        {
            // Eleven values are shown, 0 included, before the aim is reset.
            for (int i = 10; i >= 0; i--)
            {
                CountdownText.text = i.ToString();
                yield return new WaitForSeconds(1.0f);
            }

            MonoSingleton<Main>.GetInstance().ResetAim();
            yield return new WaitForSeconds(2.0f);

            MonoSingleton<UIManager>.GetInstance().HideUIView(this);
        }
    }
}
