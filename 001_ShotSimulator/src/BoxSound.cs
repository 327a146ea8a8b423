/*
 * Switches background music and sound effects on and off. A click reads the current state from the
 * switcher's sprite, not from UserSettings, then flips it, repaints and saves. OnEnable paints
 * both switchers from UserSettings, which keeps the sprites in step with the stored settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxSound : MonoBehaviour
{
    [SerializeField] private Sprite spriteSwitchOn;
    [SerializeField] private Sprite spriteSwitchOff;

    void OnEnable()
    {
        RenderBGM(UserSettings.ins.openBGM);
        RenderEffect(UserSettings.ins.openEffect);
    }

    public void OnClick_SwitchBGM(Transform switcher)
    {
        // The button sound plays before the toggle, including when effects are being switched off.
        AudioMgr.ins.PlayBtn();
        // The state comes from the displayed sprite, so any sprite other than spriteSwitchOn
        // counts as off.
        bool isOn = switcher.GetComponent<Image>().sprite == spriteSwitchOn;
        isOn = !isOn;
        RenderBGM(isOn);
        UserSettings.ins.openBGM = isOn;
        UserSettings.ins.Save();
    }

    public void OnClick_SwitchEffect(Transform switcher)
    {
        AudioMgr.ins.PlayBtn();
        bool isOn = switcher.GetComponent<Image>().sprite == spriteSwitchOn;
        isOn = !isOn;
        RenderEffect(isOn);
        UserSettings.ins.openEffect = isOn;
        UserSettings.ins.Save();
    }

    private void RenderBGM(bool isOn)
    {
        // Found by a fixed path under this transform; the switcher passed to the click handler is
        // only used to read the current state.
        transform.Find("Layout/ItemBGM/Switcher").GetComponent<Image>().sprite = isOn ? spriteSwitchOn : spriteSwitchOff;
    }

    private void RenderEffect(bool isOn)
    {
        transform.Find("Layout/ItemEffect/Switcher").GetComponent<Image>().sprite = isOn ? spriteSwitchOn : spriteSwitchOff;
    }
}
