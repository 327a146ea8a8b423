using BelraLio;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

/// <summary>
/// Places a rect from a bow rotation.
/// </summary>
public class SightBead : MonoBehaviour
{
    public RectTransform rectTransform;
    // Start is called before the first frame update
    void Start()
    {
        
    }
    void OnRotationUpdate(Quaternion rotation)
    {
        // Quaternion components lie between -1 and 1, so these values are not screen pixels.
        rectTransform.position = new Vector3(rotation.x, rotation.y, rotation.z);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
