using UnityEngine;

/// <summary>
/// A float setting kept in PlayerPrefs under its key; the default applies until it is set.
/// </summary>
public class ParamFloatValue
{
    private readonly string key;
    private readonly float defaultValue;

    public ParamFloatValue(string key, float defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
    }

    public float Get() => PlayerPrefs.GetFloat(key, defaultValue);

    public void Set(float value) => PlayerPrefs.SetFloat(key, value);

    public float GetDefault() => defaultValue;

    /// <summary>
    /// Forgets the stored value, so Get returns the default again.
    /// </summary>
    public void Reset() => PlayerPrefs.DeleteKey(key);
}
