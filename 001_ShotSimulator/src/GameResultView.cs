/*
 * Fills a result panel with a game name, an elapsed time split into hours, minutes and seconds, a
 * shot count and a calorie figure whose rate depends on the device mode. The back button forwards
 * to OnBackClicked. The view registers itself with SimulateMouseController on Start and removes
 * itself on OnDestroy.
 */
using System;
using VelnoVel;
using UnityEngine;
using UnityEngine.UI;

public class GameResultView : MonoBehaviour
{
    [SerializeField]
    private Text gameName;

    [SerializeField]
    private Text hour;

    [SerializeField]
    private Text min;

    [SerializeField]
    private Text second;

    [SerializeField]
    private Text shootCount;

    [SerializeField]
    private Text calories;
    //改成箭/子弹状态 
    [SerializeField]
    GameObject ArrowInfo;

    [SerializeField]
    GameObject GunInfo;

    public Action OnBackClicked;

    private void Start()
    {
        SimulateMouseController.ins?.AddOpenLocker(this);
    }

    private void OnDestroy()
    {
        SimulateMouseController.ins?.RemoveOpenLocker(this);
    }

    public void setGameResultInfo(string gameNameID, int time, int shootCount)
    {
        gameName.GetComponent<TextAutoLanguage2>().SetTextKey(gameNameID);

        // Example: time 3725 gives hour 1, minute (3725-3600)/60 = 2 and second 3725 % 60 = 5. A
        // negative time such as -30 yields minute 0 and second -30, which the check below clamps
        // to 0.
        int _hour = time / 3600;
        int _minute = (time - _hour * 3600) / 60;
        if (_minute < 0)
        {
            _minute = 0;
        }
        int _second = time % 60;
        if (_second < 0)
        {
            _second = 0;
        }
        hour.text = $"{_hour}";
        min.text = $"{_minute}";
        second.text = $"{_second}";
        this.shootCount.text = shootCount.ToString();
        if(GlobalData.MyDeviceMode == DeviceMode.Gun)
        {
            ArrowInfo.SetActive(false);
            GunInfo.SetActive(true);
            calories.text = (shootCount * 0.0888f).ToString();
        }
        else
        {
            ArrowInfo.SetActive(true);
            GunInfo.SetActive(false);
            calories.text = (shootCount * 0.444f).ToString();
        }

    }

    //返回上一界面
    public void OnClick_Back()
    {
        AudioMgr.ins.PlayBtn();
        OnBackClicked?.Invoke();
    }
}
