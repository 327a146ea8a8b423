/*
 * Shows a two-button agree/reject dialog that is built like the confirm dialog. Show instantiates
 * the prefab and adds this component, the caller sets the public fields right away, and Start
 * applies them once. Each button runs its own callback if it is set, then destroys the dialog
 * unless willDestroyAfterClick was cleared.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ModalView : MonoBehaviour
{
	public static ModalView Show()
	{
		GameObject ModalView_Prefab = Resources.Load<GameObject>("Prefabs/Views/ModalView");
		return Instantiate(ModalView_Prefab).AddComponent<ModalView>();
	}

	public string text;
	public string textKey;
	public object[] textFormatArgs = new object[0];
	/// <summary>
	/// When false, the dialog stays open after either button is pressed, so whoever opened it must
	/// destroy it.
	/// </summary>
	public bool willDestroyAfterClick = true;
	public UnityEngine.Events.UnityAction onAgree;
	public string onAgreeTextKey;
	public UnityEngine.Events.UnityAction onReject;
	public string onRejectTextKey;

	private void Start()
	{
		if (textKey != null)
		{
			var textAutoLanguage2 = transform.Find("Frame/Text").gameObject.AddComponent<TextAutoLanguage2>();
			textAutoLanguage2.textFormatArgs = textFormatArgs;
			textAutoLanguage2.SetTextKey(textKey);
		}
		else
		{
			transform.Find("Frame/Text").GetComponent<Text>().text = text;
		}

		Transform BtnReject = transform.Find("Frame/BtnReject");
		BtnReject.GetComponent<Button>().onClick.AddListener(() =>
		{
			if (onReject != null) { onReject(); }
			if (willDestroyAfterClick)
			{
				Destroy(gameObject);
			}
		});

		Transform BtnAgree = transform.Find("Frame/BtnAgree");
		BtnAgree.GetComponent<Button>().onClick.AddListener(() =>
		{
			if (onAgree != null) { onAgree(); }
			if (willDestroyAfterClick)
			{
				Destroy(gameObject);
			}
		});

		// Button labels change only for non-empty keys; otherwise the label text from the prefab
		// stays.
		if (!string.IsNullOrEmpty(onAgreeTextKey))
		{
			BtnAgree.GetComponentInChildren<TextAutoLanguage2>().SetTextKey(onAgreeTextKey);
		}
		if (!string.IsNullOrEmpty(onRejectTextKey))
		{
			BtnReject.GetComponentInChildren<TextAutoLanguage2>().SetTextKey(onRejectTextKey);
		}
	}
}
