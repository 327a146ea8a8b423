/*
 * A game-over hook that only logs the game type it receives.
 */
using UnityEngine;

/// <summary>
/// 游戏结束时调用改方法传入游戏类型
/// </summary>
public class GameOverInterface
{
    public static void OnGameOver(int gameType)
    {
        Debug.Log("OnGameOver! GameType:" + gameType);
    }
}
