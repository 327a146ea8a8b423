/*
 * Places targets in the Rotate region, then every frame orbits each placed target around the
 * screen centre.
 */
using DG.Tweening; 
using UnityEngine;
using System.Collections.Generic;

public class ROT : Move, IUpdate
{
    /// <summary>
    /// Degrees per second, shared by all targets; each InitPos pass overwrites it, so the last
    /// target's duration sets the rate, e.g. a duration of 4 gives 90.
    /// </summary>
    private float speed;
    public override void InitPos(List<SpineAnimationLoader> gos)
    {
        var tempDict = gos;
        for (int i = 0; i < tempDict.Count; i++) {
            var pos = tempDict[i].GetRandomPos(PosType.Rotate, 0, 0);
            var num = 2 * Move.RamdomNum;
            while ((IsUIBlock(tempDict[i], pos, MoveType.ROT) || CheckOverLap(tempDict[i], pos, MoveType.Stay)) && num > 0) {
                pos = tempDict[i].GetRandomPos(PosType.Rotate, 0, 0);
                num--;
            }
            var sli = tempDict[i];
            sli.SetPos(pos);
            speed = 360 / sli.GetDuration();
            _setList.Add(sli);
        }
    }

    public void Update()
    {
        Vector3 centerPoint = new Vector3(ScreenWidth() * 0.5f, ScreenHeight() * 0.5f);
        foreach (var sli in _setList)
        {
            if (!sli.Equals(null)) {
                var angle = speed * Time.deltaTime;
                // Spinning by -angle cancels the turn that RotateAround adds, so targets orbit
                // without changing their orientation.
                sli.rectTransform.Rotate(Vector3.forward, -angle);
                sli.rectTransform.RotateAround(centerPoint, Vector3.forward, angle);
            }
        }
    }
}
