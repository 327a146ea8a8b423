using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The target distance picker: the item Layout/Item is laid out once per distance the time-limit
/// game offers, and a click hands that distance to OnClickSelectDistance.
/// </summary>
public class DistanceSelectView : MonoBehaviour
{
    public Action<float> OnClickSelectDistance;

    void Start()
    {
        Transform item = transform.Find("Layout/Item");
        int[] distances = TimeLimitGameMode.distanceCanSelected;
        for (int i = 0; i < distances.Length; i++)
        {
            Transform distanceItem = i == 0 ? item : Instantiate(item, item.parent);
            int distance = distances[i];
            distanceItem.GetComponentInChildren<Text>().text = distance + "M";
            distanceItem.GetComponent<Button>().onClick.AddListener(() =>
            {
                AudioMgr.ins.PlayBtn();
                OnClickSelectDistance?.Invoke(distance);
            });
        }
    }
}
