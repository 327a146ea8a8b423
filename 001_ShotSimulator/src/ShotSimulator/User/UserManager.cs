/*
 * Singleton that forwards leaderboard requests to LoginController. Each request method casts the
 * RankingFilter enums to integers and starts the matching LoginController coroutine on this
 * MonoBehaviour, passing along Secret and the caller's callback. Results reach the caller only
 * through that callback; these methods return nothing.
 */
using System;
using UnityEngine;
using VelnoVel;
using ShotSimulator.UI;
using BelraLio;

namespace ShotSimulator.User
{
    public class UserManager : MonoSingleton<UserManager>
    {
        /// <summary>
        /// Passed as the first argument to both LoginController leaderboard calls below.
        /// </summary>
        private string Secret = "YOUR_LEADERBOARD_SECRET";

        public override void InitManager()
        {
            base.InitManager();
        }

        public void Login(Action<BelraLio.LoginResult> callback)
        {
        }

        public void GetCustomLeaderboard(RankingFilter filter, Action<RequestResult> callback)
        {
            int trainType = (int)filter.trainTaskType;
            int difficultyType = (int)filter.difficultyType;
            int modeType = (int)filter.modeType;
            int firearmDeviceType = (int)filter.firearmDeviceType;
            int timeFilterType = (int)filter.timeFilterType;
            // Fetching sends the time filter as well; uploading leaves it out and sends the score
            // instead.
            StartCoroutine(Singleton<LoginController>.Instance.GetCustomLeaderboard(Secret, trainType, difficultyType, modeType, firearmDeviceType, timeFilterType, callback));
        }
        
        public void UploadCustomLeaderboard(RankingFilter filter, int score, Action<RequestResult> callback)
        {
            int trainType = (int)filter.trainTaskType;
            int difficultyType = (int)filter.difficultyType;
            int modeType = (int)filter.modeType;
            int firearmDeviceType = (int)filter.firearmDeviceType;
            StartCoroutine(Singleton<LoginController>.Instance.UploadCustomLeaderboardScore(Secret, trainType, difficultyType, modeType, firearmDeviceType,  score, callback));
        }
    }
}
