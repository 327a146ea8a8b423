/*
 * Places every target on a top or bottom barrier, chosen at random for the whole batch, and tweens
 * each one along x to the mirrored position, e.g. x -350 to 350. A spot is redrawn while IsUIBlock
 * or CheckOverLap rejects it, up to Move.RamdomNum times.
 */
using DG.Tweening; 
using UnityEngine;
using System.Collections.Generic;

public class VET : Move
{
    public override void InitPos(List<SpineAnimationLoader> gos)
    {
        var type = UnityEngine.Random.Range(0, 2) == 0 ? PosType.TopBarrier : PosType.BottomBarrier;
        var tempDict = gos;
        for (int i = 0; i < tempDict.Count; i++) {
            var pos = tempDict[i].GetRandomPos(type, 0, 0);
            var num = Move.RamdomNum;
            while ((IsUIBlock(tempDict[i], pos, MoveType.VET) || CheckOverLap(tempDict[i], pos, MoveType.Stay)) && num > 0) {
                pos = tempDict[i].GetRandomPos(type, 0, 0);
                num--;
            }
            var sli = tempDict[i];
            sli.SetPos(pos);
            sli.transform.DOLocalMoveX(-sli.transform.localPosition.x, sli.GetDuration());
            _setList.Add(sli);
        }
    }
}
