using UnityEngine;

/// <summary>
/// Shows the user agreement or the privacy policy, each fetched from the server by its box.
/// </summary>
public class AgreementView : MonoBehaviour
{
    [SerializeField] private BoxUserAgreement boxUserAgreement;
    [SerializeField] private BoxPrivacyPolicy boxPrivacyPolicy;

    public void EnterUserAgreement()
    {
        boxPrivacyPolicy.gameObject.SetActive(false);
        boxUserAgreement.gameObject.SetActive(true);
    }

    public void EnterPrivacyAgreement()
    {
        boxUserAgreement.gameObject.SetActive(false);
        boxPrivacyPolicy.gameObject.SetActive(true);
    }

    public void OnClick_Close()
    {
        AudioMgr.ins.PlayBtn();
        Destroy(gameObject);
    }
}
