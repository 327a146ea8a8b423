/*
 * Places targets in top or bottom corner regions and tweens each one through the centre to the
 * opposite corner. One coin flip picks top or bottom for the whole batch, and within it even
 * indices start left and odd ones start right.
 */
using DG.Tweening; 
using UnityEngine;
using System.Collections.Generic;

public class Diagonal : Move
{
    public override void InitPos(List<SpineAnimationLoader> gos)
    {
        var random = UnityEngine.Random.Range(0, 2);
        var tempDict = gos;
        var relativeX = 0.25f;
        var relativeY = 0.25f;
        for (int i = 0; i < tempDict.Count; i++) {
            var isLeft = i % 2 == 0;
            PosType posType;
            if (random == 0)
            {
                posType = isLeft ? PosType.LeftTop : PosType.RightTop;
            }
            else
            {
                posType = isLeft ? PosType.LeftDown : PosType.RightDown;
            }

            var pos = tempDict[i].GetRandomPos(posType, relativeX, relativeY);
            var num = Move.RamdomNum;
            // Redraws while IsUIBlock rejects the spot, at most Move.RamdomNum times; after that
            // the last draw stands.
            while (IsUIBlock(tempDict[i], pos, MoveType.Diagonal) && num > 0) {
                pos = tempDict[i].GetRandomPos(posType, relativeX, relativeY);
                num--;
            }
            var sli = tempDict[i];
            sli.SetPos(pos);
            // Both axes tween to the negated position, so a target at (-300, 200) ends at (300,
            // -200).
            sli.transform.DOLocalMoveY(-sli.transform.localPosition.y, sli.GetDuration());
            sli.transform.DOLocalMoveX(-sli.transform.localPosition.x, sli.GetDuration());
            _setList.Add(sli);
        }
    }
}
