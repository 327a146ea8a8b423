/*
 * Base component for animal targets. It exposes the hunter's position, a horizontal
 * hunter-to-animal vector, a rotation helper, and a cached list of hit-part transforms matched by
 * name prefix across all descendants. Subclasses override OnHit and GetOnlineID.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetAnimal : MonoBehaviour
{
    public Transform animalsBaseT
    {
        get
        {
            return transform.parent;
        }
    }

    //射击者的位置
    public Vector3 hunterPosition
    {
        get
        {
            return ArmBow.ins.transform.position;
        }
    }

    /// <summary>
    /// 射击者看向动物
    /// </summary>
    public Vector3 GetPointerHunterToMe()
    {
        Vector3 posHunter = this.hunterPosition;
        Vector3 posMe = transform.position;
        // Giving the hunter the animal's height makes the returned vector purely horizontal.
        posHunter.y = posMe.y;
        return posMe - posHunter;
    }

    public virtual void OnHit(Arrow arrow, Vector3 hitPoint, string partName)
    {
    }

    //以红心为轴，水平旋转
    public void RotateByWorldY(float angle)
    {
        transform.forward =  Quaternion.AngleAxis(angle, Vector3.up) * transform.forward;
    }


    #region 打击部位
    List<Transform> _targetAnimalParts;
    public List<Transform> targetAnimalParts //返回打击部位
    {
        get
        {
            // Built on first access and cached, so parts added later are not picked up.
            if (_targetAnimalParts == null)
            {
                _targetAnimalParts = new List<Transform>();
                GetTargetAnimalParts(transform, _targetAnimalParts);
            }
            return _targetAnimalParts;
        }
    }

    //打击部位的子物体格式： TargetAnimalPart*
    void GetTargetAnimalParts(Transform transformBase, List<Transform> outList)
    {
        int childCount = transformBase.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform trChild = transformBase.GetChild(i);
            GameObject go = trChild.gameObject;
            if (go.name.StartsWith("TargetAnimalPart"))
            {
                outList.Add(trChild);
            }
            // Recurses into every child, including matched parts, so nested parts are collected
            // too.
            GetTargetAnimalParts(trChild, outList);
        }
    }
    #endregion

    // 线上pk专有
    public virtual int GetOnlineID()
    {
        // The base version throws; only online-PK subclasses are expected to override it.
        throw new System.Exception("No OnlineID");
    }



}
