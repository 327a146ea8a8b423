/*
 * Starts each target in the Right region and eases it along x to the mirrored position, so x 500
 * ends at -500. A rejected spot is redrawn up to Move.RamdomNum times, and after that the last
 * draw is kept.
 */
using DG.Tweening; 
using UnityEngine;
using System.Collections.Generic;

public class RightToLeft : Move
{
    public override void InitPos(List<SpineAnimationLoader> gos)
    {
        var tempDict = gos;
        for (int i = 0; i < tempDict.Count; i++) {
            var pos = tempDict[i].GetRandomPos(PosType.Right, 0, 0);
            var num = Move.RamdomNum;
            while ((IsUIBlock(tempDict[i], pos, MoveType.RightToLeft) || CheckOverLap(tempDict[i], pos, MoveType.RightToLeft)) && num > 0) {
                pos = tempDict[i].GetRandomPos(PosType.RightDown, 0, 0);
                num--;
            }
            var sli = tempDict[i];
            sli.SetPos(pos);
            sli.transform.DOLocalMoveX(-sli.transform.localPosition.x, sli.GetDuration()).SetEase(Ease.InSine);
            _setList.Add(sli);
        }
    }
}
