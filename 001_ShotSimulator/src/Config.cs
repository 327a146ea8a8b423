/*
 * Static level table in which each Level pairs a TotalTime with an ordered array of Order entries.
 * Each Order carries counts of big, middle and small items, a MoveType, a ShowTime and a WaitTime.
 * Config.levels builds the whole table on its first read and returns that same array afterwards,
 * so any edits made through it last for the rest of the run.
 */
using UnityEngine;
/// <summary>
/// Plain data holder: the constructor copies each argument into the field of the same name with no
/// range checks.
/// </summary>
public class Order
{
    public int Big;
    public int Middle;
    public int Small;
    public MoveType MoveType;
    public float ShowTime;
    public float WaitTime;

    public Order(int big, int middle, int small, MoveType moveType, float showTime, float waitTime)
    {
        this.Big = big;
        this.Middle = middle;
        this.Small = small;
        this.MoveType = moveType;
        this.ShowTime = showTime;
        this.WaitTime = waitTime;
    }
}
/// <summary>
/// Has no constructor: it is filled with an object initializer, and orders stays null unless set
/// there.
/// </summary>
public class Level
{
    public int TotalTime;
    public Order[] orders;
}

public static class Config
{    
    /// <summary>
    /// Null until levels is first read; after that it holds the one shared table.
    /// </summary>
    private static Level[] _levels;
    
    // 预定义所有关卡配置
    public static Level[] levels
    {
        get
        {
            if (_levels == null)
            {
                // Levels are indexed from 0. WaitTime is the order's total item count times 1, 1.2
                // and 1.5 in the three levels; for example, (1,0,3) in the second level gives 4 ×
                // 1.2 = 4.8.
                _levels = new Level[]
                {
                    new Level
                    {
                        // In this level ShowTime is 3 per big, 4 per middle and 5 per small, so
                        // (1,1,1) gives 12. The fourteen ShowTimes sum to 120 and the WaitTimes to
                        // 30, exactly 150.
                        TotalTime = 150,
                        orders = new[]
                        {
                            new Order(1, 0, 0, MoveType.Stay, 3f, 1f),
                            new Order(2, 0, 0, MoveType.Stay, 6f, 2f),
                            new Order(1, 1, 1, MoveType.Stay, 12f, 3f),
                            
                            new Order(1, 0, 0, MoveType.LeftToRight, 3f, 1f),
                            
                            new Order(0, 1, 0, MoveType.Stay, 4f, 1f),
                            new Order(0, 1, 1, MoveType.Stay, 9f, 2f),
                            new Order(0, 0, 2, MoveType.Stay, 10f, 2f),

                            new Order(0, 1, 0, MoveType.RightToLeft, 4f, 1f),

                            new Order(3, 0, 0, MoveType.Stay, 9f, 3f),
                            new Order(0, 3, 0, MoveType.Stay, 12f, 3f),
                            new Order(0, 2, 1, MoveType.Stay, 13f, 3f),

                            new Order(2, 0, 0, MoveType.RelativeHor, 6f, 2f),

                            new Order(0, 1, 2, MoveType.Stay, 14f, 3f),
                            new Order(0, 0, 3, MoveType.Stay, 15f, 3f),
                        }
                    },
                    
                    // 第二关
                    new Level
                    {
                        TotalTime = 135,
                        orders = new[]
                        {
                            new Order(1, 0, 3, MoveType.Stay, 14, 4.8f),
                            new Order(0, 2, 0, MoveType.Diagonal, 6f, 2.4f),

                            new Order(3, 0, 0, MoveType.Stay, 6f, 3.6f),
                            new Order(0, 3, 0, MoveType.Stay, 9f, 3.6f),
                            new Order(0, 0, 3, MoveType.Stay, 12f, 3.6f),

                            new Order(0, 2, 0, MoveType.W, 6f, 2.4f),

                            new Order(2, 2, 0, MoveType.Stay, 8f, 4.8f),
                            new Order(1, 3, 0, MoveType.Stay, 11f, 4.8f),
                            new Order(0, 1, 3, MoveType.Stay, 15f, 4.8f),

                            new Order(0, 3, 0, MoveType.W2, 9f, 3.6f),
                        }
                    },
                    
                    // 第三关
                    new Level
                    {
                        TotalTime = 96,
                        orders = new[]
                        {
                            new Order(0, 3, 0, MoveType.HOR, 6, 4.5f),
                            new Order(0, 0, 3, MoveType.VET, 9, 4.5f),
                            
                            new Order(0, 4, 0, MoveType.RelativeHor, 8, 6),
                            new Order(0, 0, 4, MoveType.RelativeVet, 12, 6),
                            
                            new Order(0, 5, 0, MoveType.ROT, 10, 7.5f),
                            new Order(0, 0, 5, MoveType.ROT, 15, 7.5f),
                        }
                    }
                };
            }
            return _levels;
        }
    }
    
}
