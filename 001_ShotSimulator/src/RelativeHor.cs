/*
 * Places targets alternately in the RightTop and RightDown regions and eases each one along x to
 * its mirrored position. A spot is redrawn while IsUIBlock or CheckOverLap rejects it, and
 * CheckOverLap also receives the batch size. When the retries run out, a grid search from the
 * canvas centre takes the first spot both checks accept. If none passes, the last random draw
 * stays.
 */
using DG.Tweening; 
using UnityEngine;
using System.Collections.Generic;

public class RelativeHor : Move
{
    public override void InitPos(List<SpineAnimationLoader> gos)
    {
        var tempDict = gos;
        for (int i = 0; i < tempDict.Count; i++)
        {
            var type = i % 2 == 0 ? PosType.RightTop : PosType.RightDown;
            var pos = tempDict[i].GetRandomPos(type, 0.3f);
            var num = Move.RamdomNum;
            while ((IsUIBlock(tempDict[i], pos, MoveType.RelativeHor) || CheckOverLap(tempDict[i], pos, MoveType.RelativeHor, gos.Count)) && num > 0) {
                pos = tempDict[i].GetRandomPos(type,0.3f);
                num--;
                // Runs on the draw that spends the last retry; num is then zero, so the while loop
                // exits after this block whatever the search finds.
                if (num <= 0) {
                    // 布局完全失败，使用安全区域生成
                    Vector2 canvasSize = GeneratingTarget.gm.GetCanvasSize();
                    float halfWidth = canvasSize.x * 0.5f;
                    float halfHeight = canvasSize.y * 0.5f;
                    
                    bool found = false;
                    Vector2 safePos = Vector2.zero;
                    
                    // 在屏幕中心区域寻找安全位置
                    for (int xStep = 0; xStep <= halfWidth * 0.7f; xStep += 20)
                    {
                        // x steps by 20 up to 70% of the half width inclusive, and y steps by 15
                        // while below 70% of the half height. A 1280 by 720 canvas gives x 0 to
                        // 440 and y 0 to 240, starting at the centre (0, 0).
                        for (int yStep = 0; yStep < halfHeight * 0.7f; yStep += 15)
                        {
                            // 右上方向
                            safePos.x = xStep;
                            safePos.y = yStep;
                            // Each cell tries upper right, lower right, upper left, then lower
                            // left, so a smaller xStep wins first, then a smaller yStep.
                            if (!IsUIBlock(tempDict[i], safePos, MoveType.RelativeHor) && !CheckOverLap(tempDict[i], safePos, MoveType.RelativeHor, gos.Count))
                            {
                                found = true;
                                // This break leaves only the inner loop; the found check after it
                                // ends the outer one.
                                break;
                            }
                            
                            // 右下方向
                            safePos.x = xStep;
                            safePos.y = -yStep;
                            if (!IsUIBlock(tempDict[i], safePos, MoveType.RelativeHor) && !CheckOverLap(tempDict[i], safePos, MoveType.RelativeHor, gos.Count))
                            {
                                found = true;
                                break;
                            }
                            
                            // 左上方向
                            safePos.x = -xStep;
                            safePos.y = yStep;
                            if (!IsUIBlock(tempDict[i], safePos, MoveType.RelativeHor) && !CheckOverLap(tempDict[i], safePos, MoveType.RelativeHor, gos.Count))
                            {
                                found = true;
                                break;
                            }
                            
                            // 左下方向
                            safePos.x = -xStep;
                            safePos.y = -yStep;
                            if (!IsUIBlock(tempDict[i], safePos, MoveType.RelativeHor) && !CheckOverLap(tempDict[i], safePos, MoveType.RelativeHor, gos.Count))
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found) break;
                    }
                    
                    if (found)
                    {
                        pos = safePos;
                    }
                }
            }
            var sli = tempDict[i];
            sli.SetPos(pos);
            // The tween target is the negated x read after SetPos, e.g. 450 ends at -450.
            sli.transform.DOLocalMoveX(-sli.transform.localPosition.x, sli.GetDuration()).SetEase(Ease.InSine);
            _setList.Add(sli);
        }
    }
}
