/*
 * Four ways a training task finishes: Time, BulletNums, Number and Customize, numbered 0 to 3.
 */
namespace ShotSimulator.Train.Info
{
    public enum TrainTaskFinishType
    {
        Time, 
        BulletNums, // 根据消耗子弹数完成
        Number, 
        Customize
    }
}
