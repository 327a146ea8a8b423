/*
 * Two judge-shot steps, Observe (zero) and Judge (one).
 */
namespace ShotSimulator.Train
{
    public enum JudgeShotStep
    {
        Observe, Judge
    }
}
