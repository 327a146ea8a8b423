/*
 * Six training lifecycle events, OnPrepare through OnExitTrain, numbered 0 to 5.
 */
namespace ShotSimulator.Train
{
    public enum TrainEventType
    {
        OnPrepare,
        OnStartTrain,
        OnPauseTrain,
        OnContinueTrain,
        OnCompleteTrain,
        OnExitTrain
    }
}
