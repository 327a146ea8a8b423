/*
 * Sends targets along a five-point curve to the mirrored side. Start corners are drawn from a bag
 * that refills when empty, so each run of four targets uses LeftTop, LeftDown, RightDown and
 * RightTop once each, in random order.
 */
using DG.Tweening; 
using UnityEngine;
using System.Collections.Generic;

public class W2 : Move
{
    public override void InitPos(List<SpineAnimationLoader> gos)
    {
        List<PosType> posList = new List<PosType>();

        var tempDict = gos;
        for (int i = 0; i < tempDict.Count; i++) {
            // The bag refills whenever it is empty, which happens at indices 0, 4, 8 and so on.
            if (posList.Count <= 0) {
                posList.Add(PosType.LeftTop);
                posList.Add(PosType.LeftDown);
                posList.Add(PosType.RightDown);
                posList.Add(PosType.RightTop);
            }
            var x = UnityEngine.Random.Range(0, posList.Count);
            var posType = posList[x];
            posList.RemoveAt(x); 
            var pos = tempDict[i].GetRandomPos(posType, 0.25f, 0.25f);
            var num = Move.RamdomNum;
            while (IsUIBlock(tempDict[i], pos, MoveType.W2) && num > 0) {
                pos = tempDict[i].GetRandomPos(posType, 0.25f, 0.25f);
                num--;
            }
            var sli = tempDict[i];
            sli.SetPos(pos);
            _setList.Add(sli);

            // From a top start the path is W-shaped. From a bottom start such as (-400, -200), the
            // middle points rise to 200, giving an M-shaped path that ends at (400, -200).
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
