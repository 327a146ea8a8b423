/*
 * Turns each child transform into a cylinder-like area, recorded once by InitAndGet. The radius is
 * half the larger absolute x or z world scale and the height is half the y scale, so a child
 * scaled (4, 6, -3) gets radius 2 and height 3. Positions are snapshotted at that call and are not
 * refreshed if children move. The other accessors read the cached array, which is null until
 * InitAndGet runs.
 */
using UnityEngine;

public class TreeAreaRecorder : MonoBehaviour
{
    bool inited;

    public TreeAreaRecorder InitAndGet()
    {
        if (inited)
        {
            return this;
        }

        areaInfos = new AreaInfo[transform.childCount];
        int index = 0;
        foreach (Transform child in transform)
        {
            var areaInfo = new AreaInfo();
            areaInfo.transform = child.transform;
            areaInfo.position = areaInfo.transform.position;
            var scale = child.transform.lossyScale;
            areaInfo.radius = Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z)) / 2f;
            areaInfo.height = scale.y / 2f;

            areaInfos[index] = areaInfo;
            index++;
        }

        inited = true;
        return this;
    }

    AreaInfo[] areaInfos;
    public int areaInfoLen { get => areaInfos.Length; }

    public AreaInfo getValidAreaInfo(int childIndex)
    {
        return areaInfos[childIndex];
    }

    /// <summary>
    /// Returns a new array holding the first len areas; the AreaInfo objects themselves are shared,
    /// not cloned.
    /// </summary>
    public AreaInfo[] copyAreaInfos(int len)
    {
        var copyAreaInfos = new AreaInfo[len];
        System.Array.Copy(areaInfos, copyAreaInfos, len);

        return copyAreaInfos;
    }

    public AreaInfo[] getAreaInfos() { return areaInfos; }

    public class AreaInfo
    {
        public Transform transform;
        public Vector3 position;
        public float radius;
        public float height;
        public float teamCompareValue;
        public object occupy;

        public float distanceInHorizontal(Vector3 pos)
        {
            return Mathf.Sqrt(Mathf.Pow(position.x - pos.x, 2) + Mathf.Pow(position.z - pos.z, 2));
        }
    }
}
