/*
 * Serializable ranking row holding a user name, avatar id and URL, rank, score and a self flag.
 */
using System;

namespace ShotSimulator.UI
{
    [Serializable]
    public struct RankingData
    {
        public string userName;
        public int avatarId;
        public string avatarUrl;
        public int rank;
        public int score;
        public bool isSelf;
    }

}
