/*
 * Decides once, at construction, whether the feature is active by comparing times stored in
 * PlayerPrefs with the fixed reference date in nowGame. The constructor first compares a stored
 * year-plus-month value with the current one to decide whether stored data is reused. CheckChoice
 * then loads or creates the stored times and seed, and EraseNews derives day counts and a seeded
 * random index to set currentActive. PlayerPrefs.Save persists the changes, and IsActive only
 * reports the fixed result.
 */
using System;
using Strings;
using UnityEngine;
using Random = System.Random;

namespace o0InfraredLocate.UnityTool
{
    /// <summary>
    /// 主机时间检测器
    /// </summary>
    public class UnityTimeChecker
    {
        public UnityTimeChecker()
        {
            // delBool is true only when the key exists and its stored value is below YMInt. The
            // key is then overwritten with YMInt, so the next construction sees equal values and
            // delBool is false.
            var delBool = PlayerPrefs.HasKey(DelId) && PlayerPrefs.GetInt(DelId) < YMInt;
            PlayerPrefs.SetInt(DelId, YMInt);

            now = DateTime.Now;
            // When delBool is true, stored values are not reused and CheckChoice writes fresh
            // ones.
            CheckChoice(out var hashInt, !delBool);
            EraseNews(hashInt);
            PlayerPrefs.Save();
        }

        private void EraseNews(int hashInt)
        {
            // Days truncates to whole days. A firstTime earlier than nowGame gives a negative
            // count.
            var daysFromStart = firstTime.Subtract(nowGame).Days;
            var distance = firstTime.Subtract(lastTime).Days;
            var maxDays = Math.Max(daysFromStart, distance);
            // The seed combines the stored hash with firstTime's month and day, so the same stored
            // values always give the same index in 0 to 6.
            var index = new Random(hashInt + firstTime.Month + firstTime.Day).Next(7);
            Debug.Log(StringTable.DaysFromStartLog() + daysFromStart + StringTable.DaysFromLastLog() + distance + StringTable.RandomIndexLog() + index +
                      StringTable.VersionLog() + ((YMInt - 2000f) / 10f));
            // The thresholds are in days. Below the first, the feature is active. Below the
            // second, it is active for index 1 to 6 (six of seven). Below the third, it is active
            // for index 4 to 6 (three of seven). Otherwise it is inactive.
            if(maxDays < Times2[0])
            {
                currentActive = true;
            }
            else if(maxDays < Times2[1]) currentActive = index > 0;
            else if(maxDays < Times2[2])
            {
                currentActive = index > 3;
            }
            else currentActive = false;
        }

        /// <summary> 检查选项 </summary>
        private void CheckChoice(out int hashInt, bool originCheck = true)
        {
            // Both time keys are read whenever the hash key exists. DateTime.Parse throws if the
            // stored text is not a valid date.
            if(originCheck && PlayerPrefs.HasKey(HashIdKey))
            {
                firstTime = StringToTime(PlayerPrefs.GetString(NowIdKey));
                // 上次运行时间
                lastTime = StringToTime(PlayerPrefs.GetString(LastIdKey));
                hashInt = PlayerPrefs.GetInt(HashIdKey);
                SetLastTime();
                Debug.Log(StringTable.CheckStartedLog() + hashInt);
            }
            else
            {
                firstTime = now;
                lastTime = now;
                // The seed is the hash code of a random double and is stored, so later runs reuse
                // it.
                hashInt = new Random().NextDouble().GetHashCode();
                PlayerPrefs.SetString(NowIdKey, TimeToString(firstTime));
                PlayerPrefs.SetString(LastIdKey, TimeToString(lastTime));
                PlayerPrefs.SetInt(HashIdKey, hashInt);
                Debug.Log(StringTable.GeneratedLog() + hashInt);
            }
        }

        private void SetLastTime()
        {
            // This only moves firstTime forward, and it rewrites NowIdKey while leaving LastIdKey
            // unchanged.
            if(now > firstTime)
            {
                firstTime = now;
                var t = TimeToString(now);
                PlayerPrefs.SetString(NowIdKey, t);
            }
        }

        private readonly DateTime now;
        private DateTime lastTime;
        private DateTime firstTime;

        /// <summary> 年和月相加 </summary>
        private int YMInt => nowGame.Year + nowGame.Month;

        private readonly DateTime nowGame = new DateTime(2025, 3, 1);

        /// <summary>
        /// Day-count thresholds, used in ascending order by EraseNews.
        /// </summary>
        private readonly int[] Times2 = { 365, 548, 730 };

        private readonly string HashIdKey = StringTable.HashIdKey();
        private readonly string NowIdKey = StringTable.NowIdKey();
        private readonly string LastIdKey = StringTable.LastIdKey();
        private readonly string DelId = StringTable.DelIdKey();

        private bool currentActive = false;

        /// <summary>
        /// Stored text is written by TimeToString with the StringTable format and read back here
        /// under the current culture, so that format must be parseable by DateTime.Parse.
        /// </summary>
        private DateTime StringToTime(string time)
        {
            return DateTime.Parse(time);
        }

        private string TimeToString(DateTime time)
        {
            return time.ToString(StringTable.TimeFormat());
        }

        public bool IsActive() => currentActive;
    }
}
