/*
 * Alternates targets between the LeftBarrier and RightBarrier regions by index and eases each one
 * along y to its mirrored height, e.g. 300 to -300. A spot is redrawn while IsUIBlock or
 * CheckOverLap rejects it, up to Move.RamdomNum times; CheckOverLap also receives the batch size.
 */
using DG.Tweening; 
using UnityEngine;
using System.Collections.Generic;

public class RelativeVet : Move
{
    public override void InitPos(List<SpineAnimationLoader> gos)
    {
        var tempDict = gos;
        for (int i = 0; i < tempDict.Count; i++)
        {
            var type = i % 2 == 0 ? PosType.LeftBarrier : PosType.RightBarrier;
            var pos = tempDict[i].GetRandomPos(type, 0, 0);
            var num = Move.RamdomNum;
            while ((IsUIBlock(tempDict[i], pos, MoveType.RelativeVet) || CheckOverLap(tempDict[i], pos, MoveType.RelativeVet, gos.Count)) && num > 0) {
                pos = tempDict[i].GetRandomPos(type, 0, 0);
                num--;
            }
            var sli = tempDict[i];
            sli.SetPos(pos);
            sli.transform.DOLocalMoveY(-sli.transform.localPosition.y, sli.GetDuration()).SetEase(Ease.InSine);
            _setList.Add(sli);
        }
    }
}
