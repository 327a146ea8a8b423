/*
 * Turns times into display text. GetTimeStr formats seconds as zero-padded minutes and seconds.
 * Two matching methods describe how long ago a friend went offline: one returns the localized
 * string, the other sets a key and format arguments on a localized text component. Both use the
 * same buckets: minutes under an hour, hours under a day, days under 365, then years. Online
 * status and a zero timestamp get their own keys.
 */
using VelnoVel;
using UnityEngine;

public class TimeUtil
{
    public static string GetTimeStr(float time, bool ceil = true)
    {
        // The ceil flag picks the rounding: 59.2 gives 60 with ceil and 59 without.
        int second = ceil ? Mathf.CeilToInt(time) : Mathf.FloorToInt(time);
        string str = "";
        int minute = second / 60;
        if (minute < 10)
        {
            // Appends the digit 0 as padding. Example: 125 s gives "02 : 05"; minutes are not
            // capped, so 6000 s gives "100 : 00".
            str += 0;
        }
        str += minute;
        str += " : ";
        int sec = second % 60;
        if (sec < 10)
        {
            str += 0;
        }
        str += sec;
        return str;
    }

    // 获取离线时间字符串
    public static string GetOfflineTimeStr(long offlineTime, bool online)
    {

        if (online)
        {
            return TextAutoLanguage2.GetTextByKey("friend_offline-time_0");
        }

        long deltaTimeMS = TimeUtils.GetTimestamp() - offlineTime;
        // A timestamp later than now counts as zero elapsed.
        if (deltaTimeMS < 0)
        {
            deltaTimeMS = 0;
        }
        // A zero offline time has its own key, checked before any bucket.
        if (offlineTime == 0)
        {
            return TextAutoLanguage2.GetTextByKey("friend_offline-time_1");
        }

        long deltaTimeMin = deltaTimeMS / (60 * 1000);
        // Anything under one minute becomes 1, so the text never shows 0 minutes.
        if (deltaTimeMin == 0)
        {
            deltaTimeMin++;
        }
        // < 1h
        if (deltaTimeMin < 60)
        {
            return string.Format(TextAutoLanguage2.GetTextByKey("friend_offline-time_2"), deltaTimeMin);
        }
        // Example: 150 minutes gives 2 hours; 1500 minutes gives 25 hours, which falls through to
        // 1 day.
        long deltaTimeH = deltaTimeMin / 60; // hours

        if (deltaTimeH < 24)
        {
            return string.Format(TextAutoLanguage2.GetTextByKey("friend_offline-time_3"), deltaTimeH);
        }
        long deltaTimeD = deltaTimeH / 24; // days;
        if (deltaTimeD < 365)
        {
            return string.Format(TextAutoLanguage2.GetTextByKey("friend_offline-time_4"), deltaTimeD);
        }
        // Whole years by truncation: 800 days gives 2.
        long deltaTimeY = deltaTimeD / 365; // years
        return string.Format(TextAutoLanguage2.GetTextByKey("friend_offline-time_5"), deltaTimeY);
    }

    /// <summary>
    /// Mirrors GetOfflineTimeStr branch for branch. The online and zero-time branches leave
    /// textFormatArgs as it was; every other branch sets it before the key.
    /// </summary>
    public static void SetOfflineTimeTextKey(long offlineTime, bool online, TextAutoLanguage2 output)
    {
        if (online)
        {
            output.SetTextKey("friend_offline-time_0");
            return;
        }

        long deltaTimeMS = TimeUtils.GetTimestamp() - offlineTime;
        if (deltaTimeMS < 0)
        {
            deltaTimeMS = 0;
        }
        if (offlineTime == 0)
        {
            output.SetTextKey("friend_offline-time_1");
            return;
        }

        long deltaTimeMin = deltaTimeMS / (60 * 1000);
        if (deltaTimeMin == 0)
        {
            deltaTimeMin++;
        }
        // < 1h
        if (deltaTimeMin < 60)
        {
            output.textFormatArgs = new object[] { deltaTimeMin };
            output.SetTextKey("friend_offline-time_2");
            return;
        }
        long deltaTimeH = deltaTimeMin / 60; // hours

        if (deltaTimeH < 24)
        {
            output.textFormatArgs = new object[] { deltaTimeH };
            output.SetTextKey("friend_offline-time_3");
            return;
        }
        long deltaTimeD = deltaTimeH / 24; // days;
        if (deltaTimeD < 365)
        {
            output.textFormatArgs = new object[] { deltaTimeD };
            output.SetTextKey("friend_offline-time_4");
            return;
        }
        long deltaTimeY = deltaTimeD / 365; // years
        output.textFormatArgs = new object[] { deltaTimeY };
        output.SetTextKey("friend_offline-time_5");
    }
}
