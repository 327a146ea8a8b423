/*
 * Provides the shared base for the wave movement controllers: SetGo resets the list of placed
 * targets and hands the wave's targets to the subclass's InitPos. The base supplies two placement
 * tests, CheckOverLap against targets already in _setList and IsUIBlock against the canvas edges
 * and fixed screen regions, each varying by MoveType. IUpdate marks controllers that
 * GeneratingTarget ticks every frame.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json.Bson;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public interface IUpdate
{
    /// <summary>
    /// Default body does nothing, so an implementer that does not supply its own Update is ticked
    /// with no effect.
    /// </summary>
    public void Update() { }
}
public abstract class Move
{
    /// <summary>
    /// 检查当前范围是否有物体
    /// </summary>
    /// <param name="target">要控制的目标</param>
    /// <param name="newPos">随机出来的坐标</param>
    /// <returns>如果当前方向上有物体 则为true 无则为false</returns>
    protected bool CheckOverLap(SpineAnimationLoader target, Vector2 newPos, MoveType movetype = MoveType.Stay, int count = 0)
    {
        var _radius = target.Radius();

        foreach (var item in _setList)
        {
            // Two targets clash when their centre distance is at most the sum of their radii, e.g.
            // radii 50 and 40 clash within 90 units.
            var Radius1 = item.Radius();
            var Radius2 = _radius;
            var distance = Radius1 + Radius2;
            // 两个坐标之间的距离现在存在半径
            if (distance >= Vector2.Distance(item.transform.localPosition, newPos))
            {
                return true;
            }
            else if (movetype == MoveType.LeftToRight || movetype == MoveType.RightToLeft)
            {
                // Horizontal movers also clash when on the same row, e.g. item at (0,0), newPos
                // (200,60), radii sum 90: distance 209 passes, but the y gap 60 ≤ 90 returns true.
                if (distance >= Math.Abs(item.transform.localPosition.y - newPos.y))
                {
                    return true;
                }
            }
            else if(movetype == MoveType.RelativeHor)
            {
                // With more than two targets, only those on the same left or right half are
                // compared by row; with two or fewer, every placed target is.
                if(count > 2)
                {
                    if(item.transform.localPosition.x < 0 && newPos.x < 0
                        || item.transform.localPosition.x > 0 && newPos.x > 0)
                    {
                        if (distance >= Math.Abs(item.transform.localPosition.y - newPos.y))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    if (distance >= Math.Abs(item.transform.localPosition.y - newPos.y))
                    {
                        return true;
                    }
                }
            }
            else if(movetype == MoveType.RelativeVet)
            {
                // Same rule turned sideways: targets on the same upper or lower half are compared
                // by their x gap.
                if(count > 2)
                {
                    if (item.transform.localPosition.y < 0 && newPos.y < 0
                        || item.transform.localPosition.y > 0 && newPos.y > 0)
                    {
                        if (distance >= Math.Abs(item.transform.localPosition.x - newPos.x))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    if (distance >= Math.Abs(item.transform.localPosition.x - newPos.x))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    protected List<SpineAnimationLoader> _gos;
    /// <summary>
    /// Cleared on each SetGo; CheckOverLap only compares against what the subclass has added here.
    /// </summary>
    protected List<SpineAnimationLoader> _setList = new List<SpineAnimationLoader>();

    protected static int RamdomNum = 200;
    protected delegate bool UIBlockCheck(SpineAnimationLoader target, Vector2 pos, MoveType moveType, bool log = false);
    protected UIBlockCheck IsUIBlock = (target, pos, moveType, log) =>
    {
        var radius = target.Radius();
        // Treats the canvas as centred on the origin, so its edges lie at ±width/2 and ±height/2;
        // needs GeneratingTarget.gm and its canvas to be set.
        var canvasSize = GeneratingTarget.gm.GetCanvasSize();
        var x = canvasSize.x / 2;
        var y = canvasSize.y / 2;
        // Gaps from the target's edge to each canvas edge, e.g. canvas 1920x1080, pos (-500,300),
        // radius 100 gives left 360, top 140, right 560, bottom 740.
        var paddingLeft = Math.Abs(pos.x - radius - (-x));
        var paddingTop = Math.Abs(y - (pos.y + radius));
        var paddingRight = Math.Abs(x - (pos.x + radius));
        var paddingDown = Math.Abs(pos.y - radius - (-y));
        if (log)
        {
            Debug.Log($"pos={pos}   paddingLeft={paddingLeft}  paddingTop={paddingTop}  paddingRight={paddingRight}  paddingDown={paddingDown}");
        }
        if (moveType == MoveType.RightToLeft)
        {
            if (paddingTop <= 164)
            {
                return true;
            }
            if (paddingDown <= 108)
            {
                if (paddingRight <= 134)
                {
                    return true;
                }
            }
        }
        else if (moveType == MoveType.LeftToRight)
        {
            if (paddingTop <= 164)
            {
                if (paddingLeft <= 372)
                {
                    return true;
                }
            }


            if (paddingDown <= 108)
            {
                if (paddingRight <= 134)
                {
                    return true;
                }
            }
        }
        else if (moveType == MoveType.RelativeHor)
        {
            if (paddingTop <= 164)
            {
                return true;
            }
            if (paddingDown <= 108)
            {
                if (paddingRight <= 134)
                {
                    return true;
                }
            }
        }
        else if (moveType == MoveType.RelativeVet)
        {
            if (paddingLeft <= 372)
            {
                return true;
            }
        }
        else if (moveType == MoveType.Diagonal)
        { }
        else
        {
            // Default types block the top-left corner region (top ≤ 164 and left ≤ 372) and the
            // bottom-right one (bottom ≤ 108 and right ≤ 134); the example above is blocked since
            // 140 ≤ 164 and 360 ≤ 372.
            if (paddingTop <= 164)
            {
                if (paddingLeft <= 372)
                {
                    return true;
                }
            }


            if (paddingDown <= 108)
            {
                if (paddingRight <= 134)
                {
                    return true;
                }
            }
        }
        // For every type, including Diagonal, a target within 133 units of the left or right edge
        // is blocked.
        if (paddingRight <= 133 || paddingLeft <= 133)
        {
            return true;
        }
        return false;
    };

    public abstract void InitPos(List<SpineAnimationLoader> gos);
    /// <summary>
    /// Clearing _setList first means earlier waves' targets never count as overlaps for the new
    /// wave.
    /// </summary>
    public void SetGo(List<SpineAnimationLoader> gos)
    {
        _setList.Clear();
        _gos = gos;
        InitPos(gos);
    }

    /// <summary>
    /// These return the screen size in pixels, which can differ from the canvas size that IsUIBlock
    /// uses.
    /// </summary>
    public int ScreenWidth()
    {
        return Screen.width;
    }
    public int ScreenHeight()
    {
        return Screen.height;
    }
}
