using UnityEngine;

/// <summary>
/// The still camera beside a player's bow camera (BowCameraFixedFirst/Second in the split-screen
/// scenes). With UserSettings.bowCameraFixed it shows the scene while the bow camera only aims.
/// </summary>
public class BowCameraFixed : MonoBehaviour
{
    public Camera camera
    {
        get
        {
            return GetComponent<Camera>();
        }
    }
}
