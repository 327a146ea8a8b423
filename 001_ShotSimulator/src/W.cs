/*
 * Starts targets alternately in the LeftTop and RightTop regions by index and sends each one along
 * a five-point W-shaped curve to the mirrored side.
 */
using DG.Tweening; 
using UnityEngine;
using System.Collections.Generic;

public class W : Move
{
    public override void InitPos(List<SpineAnimationLoader> gos)
    {
        var tempDict = gos;
        for (int i = 0; i < tempDict.Count; i++) {
            var posType = i % 2 == 0 ? PosType.LeftTop : PosType.RightTop;
            var pos = tempDict[i].GetRandomPos(posType, 0.25f, 0.25f);
            var num = Move.RamdomNum;
            while (IsUIBlock(tempDict[i], pos, MoveType.W) && num > 0) {
                pos = tempDict[i].GetRandomPos(posType, 0.25f, 0.25f);
                num--;
            }
            var sli = tempDict[i];
            sli.SetPos(pos);
            _setList.Add(sli);

            // Heights alternate between the start y and its negation while x steps through x, x/2,
            // 0, -x/2 and -x. A start at (-400, 200) gives (-400, 200), (-200, -200), (0, 200),
            // (200, -200), (400, 200), eased linearly over GetDuration.
            Vector3[] path = new Vector3[5];
            path[0] = new Vector3(sli.transform.localPosition.x, sli.transform.localPosition.y, 0);
            path[4] = new Vector3(-path[0].x, path[0].y, 0);
            path[2] = new Vector3(0, path[0].y, 0);
            path[1] = new Vector3(path[0].x * 0.5f, -path[0].y, 0);
            path[3] = new Vector3(path[0].x * -0.5f, -path[0].y, 0);
            sli.transform.DOLocalPath(path, sli.GetDuration(), PathType.CatmullRom).SetEase(Ease.Linear);
        }
    }
}
