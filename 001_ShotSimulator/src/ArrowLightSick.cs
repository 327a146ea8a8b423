using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The light stick of an arrow: it lights when its arrow strikes, and every one goes dark again
/// when a new arrow strikes or the next shot begins.
/// </summary>
public class ArrowLightSick : MonoBehaviour
{
    static HashSet<ArrowLightSick> lightSicks = new HashSet<ArrowLightSick>();

    public GameObject lightObj;

    void Awake()
    {
        lightSicks.Add(this);
        lightObj.SetActive(false);
    }

    void OnDestroy()
    {
        lightSicks.Remove(this);
    }

    public void Hit()
    {
        lightObj.SetActive(true);
    }

    public static void RecoveryAll()
    {
        foreach (var lightSick in lightSicks)
        {
            lightSick.lightObj.SetActive(false);
        }
    }
}
