/*
 * Sits on a debug grid sphere; when the sphere is destroyed, every grid cell equal to its position
 * is removed, so a later SaveJsonConfig leaves those cells out.
 */
using UnityEngine;

public class WolfActGridCell : MonoBehaviour
{
    public Vector3 pos;
    void OnDestroy() {
        // Uses the Unity object bool check, so it does nothing once the grid is gone.
        if(WolfActGrid.ins == false) return;
        var dc = WolfActGrid.ins.areaMatrix.posMatrix;
        // Walks the lists backward so RemoveAt does not skip the next element.
        for (int i = dc.Count - 1; i >= 0; i--)
        {
            var list = dc[i];
            for(int j= list.Count - 1;j >= 0; j--)
            {
                if (list[j].Equals(pos))
                {
                    list.RemoveAt(j);
                    Debug.LogWarning("网格单元" + gameObject.name + "移除成功");
                }
            }
        }
    }
}
