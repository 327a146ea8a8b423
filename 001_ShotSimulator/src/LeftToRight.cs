/*
 * Starts each target in the Left region and eases it along x to the mirrored position, so x -500
 * ends at 500. A spot is redrawn while IsUIBlock or CheckOverLap rejects it, up to Move.RamdomNum
 * times, and the last draw is then used either way.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening; 
public class LeftToRight : Move, IUpdate
{
    public override void InitPos(List<SpineAnimationLoader> gos)
    {
        var tempDict = gos;
        for (int i = 0; i < tempDict.Count; i++) {
            var pos = tempDict[i].GetRandomPos(PosType.Left, 0, 0);
            var num = Move.RamdomNum;
            while ((IsUIBlock(tempDict[i], pos, MoveType.LeftToRight) || CheckOverLap(tempDict[i], pos, MoveType.LeftToRight)) && num > 0) {
                pos = tempDict[i].GetRandomPos(PosType.Left, 0, 0);
                num--;
            }
            var sli = tempDict[i];
            sli.SetPos(pos);
            sli.transform.DOLocalMoveX(-sli.transform.localPosition.x, sli.GetDuration()).SetEase(Ease.InSine);
            _setList.Add(sli);
        }
    }
}
