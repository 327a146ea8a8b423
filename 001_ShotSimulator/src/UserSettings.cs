using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's game settings, kept as JSON in PlayerPrefs "UserSettings"; Save writes them back.
/// </summary>
public class UserSettings
{
    private const string SaveKey = "UserSettings";
    private static UserSettings _ins;

    public static UserSettings ins
    {
        get
        {
            if (_ins == null)
            {
                string json = PlayerPrefs.GetString(SaveKey, "");
                _ins = json.Length > 0 ? JsonConvert.DeserializeObject<UserSettings>(json) : new UserSettings();
            }
            return _ins;
        }
    }

    public bool openBGM = true;
    public bool openEffect = true;
    public bool openCrossHair = true;
    public bool bowCameraFixed = false;
    public bool trainMode = false;
    public bool openBowAndArrow = true;
    /// <summary>
    /// 0 easy, 1 normal, 2 hard.
    /// </summary>
    public int shootLevel = 0;
    /// <summary>
    /// The real arrow's weight in grams: 20, 27 or 30.5.
    /// </summary>
    public float actualArrowWeight = 20;
    /// <summary>
    /// Seconds the player holds still for a centre calibration, 3 to 20.
    /// </summary>
    public float calibrationTime = CommonConfig.calibrationTimeArchery;
    /// <summary>
    /// The device's display name, e.g. "ARTEMIS Pro".
    /// </summary>
    public string selectDevicesName = "";
    /// <summary>
    /// Arcade mode: coins per round and seconds a round buys.
    /// </summary>
    public int PerRoundCoin = 1;
    public int PerRoundSeconds = 300;
    public BowRotateConvert bowRotateConvert = new BowRotateConvert();

    public void Save()
    {
        PlayerPrefs.SetString(SaveKey, JsonConvert.SerializeObject(this));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Matches the screen to the bow camera: standing at the advised distance, the screen covers
    /// the camera's vertical field of view, so turning the bow by an angle turns the view as much.
    /// </summary>
    public class BowRotateConvert
    {
        /// <summary>
        /// The screen's diagonal in inches (16:9).
        /// </summary>
        public float screenSize = 60;

        /// <summary>
        /// The bow camera's vertical field of view in degrees; set per device, not saved.
        /// </summary>
        [JsonIgnore]
        public float fieldOfView = 25;

        /// <summary>
        /// The advised distance from the screen in metres.
        /// </summary>
        public float GetAdviseScreenDistance()
        {
            float screenHeight = screenSize * 0.0254f * 9f / Mathf.Sqrt(16f * 16f + 9f * 9f);
            return screenHeight / 2f / Mathf.Tan(fieldOfView / 2f * Mathf.Deg2Rad);
        }
    }
}
