using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the local date and time on the Text on the same GameObject, e.g. "2024/03/07 09:05 ".
/// </summary>
public class HomeView_Time : MonoBehaviour
{
    Text CurrrentTimeText;
    int hour;
    int minute;
    int second;
    int year;
    int month;
    int day;

    // Start is called before the first frame update
    void Start()
    {
        CurrrentTimeText = GetComponent<Text>();
        
    }

    // Update is called once per frame
    void Update()
    {
        // Seconds are read but left out of the format, so the text changes once a minute.
        hour = DateTime.Now.Hour;
        minute = DateTime.Now.Minute;
        second = DateTime.Now.Second;

        year = DateTime.Now.Year;
        month = DateTime.Now.Month;
        day = DateTime.Now.Day;
        CurrrentTimeText.text = string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2} ", year, month, day ,hour, minute);
    }
}
