/*
 * Serializable set of seven training types, Cognition through Customize, numbered 0 to 6.
 */
using System;

namespace ShotSimulator.Train.Info
{
    [Serializable]
    public enum TrainType
    {
        Cognition, Reaction, Perceive, Accuracy, Speed, Track, Customize
    }

}
