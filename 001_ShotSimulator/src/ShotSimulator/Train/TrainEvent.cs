/*
 * Training event delegate that receives a single BaseTrainHandle argument.
 */
namespace ShotSimulator.Train
{
    public delegate void TrainEvent(BaseTrainHandle trainHandle);
}
