/*
 * Helpers for placing targets. They turn a screen fraction and a depth into a clamped world
 * position, roll a probability, and draw uniform random points in a box. A retrying search also
 * finds a point that keeps a minimum distance from existing points. All randomness comes from
 * UnityEngine.Random, and the screen helpers need Camera.main.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Windows;
using Random = UnityEngine.Random;

namespace ShotSimulator.Tool
{
    using Screen = UnityEngine.Screen;
    /// <summary>
    /// 实际项目的工具类库
    /// </summary>
    public class ExtraTool
    {
        /// <summary>
        /// 外径问题
        /// </summary>
        public static float Sphere_Diameter1_ScreenOffsetX = 0.15f;

        public static float Sphere_Diameter1_ScreenOffsetY = 0.25f;

        /// <summary>
        /// Static fields initialise in declaration order, so this pair and the one below must stay
        /// after the offset values they read. That gives (0.15, 0.25) here and (0.85, 0.75) below.
        /// </summary>
        public static Vector2 Sphere_Diameter1_ScreenLeftBottomOffset = new Vector2(Sphere_Diameter1_ScreenOffsetX,
            Sphere_Diameter1_ScreenOffsetY);

        public static Vector2 Sphere_Diameter1_ScreenRightTopOffset = new Vector2(
            1 - Sphere_Diameter1_ScreenOffsetX, 1 - Sphere_Diameter1_ScreenOffsetY);

        //按分辨率概率获取正确Z的世界坐标
        public static Vector3 GetWorldPositionWithResolutionPercent(float widthPercent, float heightPercent,
            float distance, Vector2 widthLimt = default, Vector2 heightLimt = default)
        {
            // Fractions become pixels, so 0.15 of a 1920-pixel-wide screen is 288; distance is the
            // depth in front of the camera given to ScreenToWorldPoint.
            var width = Screen.width * widthPercent;
            var height = Screen.height * heightPercent;

            var ballPos = Camera.main.ScreenToWorldPoint(new Vector3(width, height, distance));

            // Only x and y are clamped. With the default limits both ranges are 0 to 0, so both
            // come back as 0 unless limits are passed.
            return new Vector3(Mathf.Clamp(ballPos.x, widthLimt.x, widthLimt.y),
                Mathf.Clamp(ballPos.y, heightLimt.x, heightLimt.y), ballPos.z);
        }

        #region 屏幕偏移位置

        public static Vector3 GetScreenOffsetPosition(Vector2 offset,
            float distance, Vector2 widthLimt = default, Vector2 heightLimt = default)
        {
            // Uses the offset's x and y directly as screen fractions.
            return GetWorldPositionWithResolutionPercent(offset.x, offset.y, distance, widthLimt, heightLimt);
        }

        #endregion

        public static bool IsProbabolityInclusive(float probabolity)
        {
            // The float Range includes both ends, so a probability of 1 or more always passes and
            // a negative one never does.
            return Random.Range(0f, 1f) <= probabolity;
        }
        /// <summary>
        /// 获取一个随机位置
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static Vector3 RandomPosition(Vector3 min, Vector3 max)
        {
            // Each axis is drawn on its own; an axis with equal min and max keeps that coordinate
            // fixed.
            float x = Random.Range(min.x, max.x);
            float y = Random.Range(min.y, max.y);
            float z = Random.Range(min.z, max.z);
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// 获取一个随机位置，且不与已有位置重叠
        /// </summary>
        /// <param name="existPos">已有位置</param>
        /// <param name="minRange">随机范围（最小边界）</param>
        /// <param name="maxRange">随机范围（最大边界）</param>
        /// <param name="diameter">气球直径</param>
        /// <returns></returns>
        public static bool TryGetNonOverlapRamdonPos(List<Vector3> existPos, Vector3 minRange, Vector3 maxRange,
            float diameter,  out Vector3 randomPos, bool isInt = false)
        {
            bool overlap; 
            // No more than 50 candidates are tried.
            int attemptLimit = 50;//最大尝试次数
            int attemptCount = 0;//尝试次数
            
            do
            {
                attemptCount++;
                //接受循环第一次生成重新生成
                overlap = false;
                // On the 51st pass the loop gives up instead of drawing another point.
                if (attemptCount <= attemptLimit)
                {
                    var xMinRange = minRange;
                    var xMaxRange = maxRange;
                    // With isInt set, the candidate is truncated before the overlap test, so the
                    // distance check uses the integer point that is returned.
                    var localRandomPos = RandomPosition(xMinRange, xMaxRange);
                    //如果设置为整数则都强转
                    randomPos = isInt ? localRandomPos.ToVector3Int() : localRandomPos;

                    // An empty existPos accepts the first candidate; the test is strict, so a
                    // candidate exactly one diameter away does not count as overlapping.
                    for (int i = 0; i < existPos.Count; i++)
                    {
                        //如果当前生成气球与现在所有气球的间距小于气球直径，则判断重叠
                        if (Vector3.Distance(existPos[i], randomPos) < diameter)
                        {
                            overlap = true;
                            break;
                        }
                    }
                }
                else
                {
                    // Sets the origin on failure, so only the false return tells a failure apart
                    // from a real position.
                    randomPos = Vector3.zero;
                    break;
                }
            } while (overlap);
            // attemptCount exceeds 50 only after the give-up branch. The accepted point is not
            // added to existPos here, so later calls avoid only the points the caller has added.
            return attemptCount <= attemptLimit;//生成成功返回true，失败返回false
        }
    }
}
