/*
 * Places targets at random spots and starts no tween, so each target stays where it is put. A spot
 * is redrawn while IsUIBlock or CheckOverLap rejects it. When Move.RamdomNum retries run out, a
 * grid search from the canvas centre tries points until one passes both checks. If none passes,
 * the last random draw is used.
 */
using UnityEngine;
using System.Collections.Generic; 

public class Stay : Move
{
    public override void InitPos(List<SpineAnimationLoader> gos)
    {
        var tempDict = gos;
        for (int i = 0; i < tempDict.Count; i++) {
            var pos = tempDict[i].GetRandomPos(PosType.Random, 0, 0);
            var num = Move.RamdomNum;
            while ((IsUIBlock(tempDict[i], pos, MoveType.Stay) || CheckOverLap(tempDict[i], pos, MoveType.Stay)) && num > 0) {
                pos = tempDict[i].GetRandomPos(PosType.Random, 0, 0);
                num--;
                // Runs during the last retry; num is zero here, so the while loop ends after this
                // block whatever the search finds.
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
                            if (!IsUIBlock(tempDict[i], safePos, MoveType.Stay) && !CheckOverLap(tempDict[i], safePos, MoveType.Stay))
                            {
                                found = true;
                                // This break leaves only the inner loop; the found check below
                                // ends the outer one.
                                break;
                            }
                            
                            // 右下方向
                            safePos.x = xStep;
                            safePos.y = -yStep;
                            if (!IsUIBlock(tempDict[i], safePos, MoveType.Stay) && !CheckOverLap(tempDict[i], safePos, MoveType.Stay))
                            {
                                found = true;
                                break;
                            }
                            
                            // 左上方向
                            safePos.x = -xStep;
                            safePos.y = yStep;
                            if (!IsUIBlock(tempDict[i], safePos, MoveType.Stay) && !CheckOverLap(tempDict[i], safePos, MoveType.Stay))
                            {
                                found = true;
                                break;
                            }
                            
                            // 左下方向
                            safePos.x = -xStep;
                            safePos.y = -yStep;
                            if (!IsUIBlock(tempDict[i], safePos, MoveType.Stay) && !CheckOverLap(tempDict[i], safePos, MoveType.Stay))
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
            tempDict[i].SetPos(pos);
            _setList.Add(tempDict[i]);
        }
    }
    
    //根据最小分辨率 转换检测的值
    float ahd(float value) {
        // Scales a value by 1280 over ScreenWidth, so 30 at a width of 1920 becomes 20.
        var count = ScreenWidth();
        var r = 1280f / (float)count;
        value *= r;
        return value;
    }
}
