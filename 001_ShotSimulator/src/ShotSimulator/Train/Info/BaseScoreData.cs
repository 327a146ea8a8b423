/*
 * Serializable base for score settings, keyed by difficulty, that each training's score class
 * extends.
 */
using UnityEngine;

namespace ShotSimulator.Train.Info
{
    [System.Serializable]
    public class BaseScoreData
    {
        public DifficultyType difficultyType;
    }
}
