/*
 * Places every target on one side barrier, chosen at random for the whole batch, and tweens each
 * one vertically to the mirror height, e.g. y 250 to -250 over GetDuration. A spot is redrawn
 * while IsUIBlock or CheckOverLap rejects it, up to Move.RamdomNum times, and after that the last
 * draw is kept.
 */
using DG.Tweening; 
using UnityEngine;
using System.Collections.Generic;

public class HOR : Move
{
    public override void InitPos(List<SpineAnimationLoader> gos)
    {
        var type = UnityEngine.Random.Range(0, 2) == 0 ? PosType.LeftBarrier : PosType.RightBarrier;
        var tempDict = gos;
        for (int i = 0; i < tempDict.Count; i++) {
            var pos = tempDict[i].GetRandomPos(type, 0, 0);
            var num = Move.RamdomNum;
            while ((IsUIBlock(tempDict[i], pos, MoveType.HOR) || CheckOverLap(tempDict[i], pos, MoveType.Stay)) && num > 0) {
                pos = tempDict[i].GetRandomPos(type, 0, 0);
                num--;
            }
            var sli = tempDict[i];
            sli.SetPos(pos);
            sli.transform.DOLocalMoveY(-sli.transform.localPosition.y, sli.GetDuration());
            _setList.Add(sli);
        }
    }
}
