/*
 * Holds the bow-shot and target-hit callbacks. The getter creates a new host object whenever none
 * exists, and because it is not persistent, a fresh one appears after a scene change.
 */
using System;
using UnityEngine;

public class GameEventCenter : MonoBehaviour
{
    static GameEventCenter _ins;
    public static GameEventCenter ins
    {
        get
        {
            if (!_ins)
            {
                _ins = new GameObject("GameEventCenter").AddComponent<GameEventCenter>();
            }
            return _ins;
        }
    }

    //弹弓射击
    public Action<ArmBow, Arrow> onBowArrowShootOut;
    //靶子中枪
    public Action<TargetAnimal, int> onTargetAnimalHurt;
}
