using UnityEngine;

/// <summary>
/// A Vector2 setting kept in PlayerPrefs as two floats, under key + "_x" and key + "_y"; the
/// default applies until it is set.
/// </summary>
public class ParamVector2Value
{
    private readonly string key;
    private readonly Vector2 defaultValue;

    public ParamVector2Value(string key, Vector2 defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }

    public Vector2 Get() => new Vector2(PlayerPrefs.GetFloat(key + "_x", defaultValue.x), PlayerPrefs.GetFloat(key + "_y", defaultValue.y));

    public void Set(Vector2 value)
    {
        PlayerPrefs.SetFloat(key + "_x", value.x);
        PlayerPrefs.SetFloat(key + "_y", value.y);
    }
}
