using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "I have read and agree" box of the register form.
/// </summary>
public class AgreenmentOption : MonoBehaviour
{
    public static AgreenmentOption ins;

    [SerializeField] private Toggle toggle;

    void Awake()
    {
        ins = this;
    }

    void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
    }

    public bool IsAgreementChecked()
    {
        return toggle.isOn;
    }
}
