/*
 * Lets the user choose a gun device in the same way as the bow picker. List position selects the
 * device type for AimHandler, the chosen button is highlighted, and the connection guide opens
 * with its infrared tip. Start wires the buttons and creates the two material copies that the
 * highlight passes use, so both selection methods need Start to have run. Choosing a gun here
 * turns NeedDecryption on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using VelnoVel;

public class SmartGunView : ViewBase
{
	[SerializeField] private List<Button> smartArcheryButtons;
	[SerializeField] private Sprite[] arrowImages;
	[SerializeField] private Material lineMaterial;
	private Material materialGrey;
	private Material materialGreen;

	private void Start()
	{
		for (int i = 0; i < smartArcheryButtons.Count; i++)
		{
			// A copy made for each iteration, so each lambda passes its own button index.
			var index = i;
			smartArcheryButtons[i].onClick.AddListener(() =>
			{
				AudioMgr.ins.PlayBtn();
				OnChangeSmartArcheryButton(index);
			});
		}

		materialGrey = Instantiate(lineMaterial);
		// Only the green copy gets the highlight border colour. The grey copy keeps the source
		// material's values, and the shared asset itself is never changed.
		materialGreen = Instantiate(lineMaterial);
		materialGreen.SetColor("_BorderColor", new Color32(16,194,198,255));
	}

	private void OnChangeSmartArcheryButton(int index)
	{
		// Only an index that matches a button plays the sound, opens the guide and sets
		// decryption; any other index just turns every button grey.
		bool flag = false;
		for (int i = 0; i < smartArcheryButtons.Count; i++)
		{
			var button = smartArcheryButtons[i];
			Color32 color;
			if (index == i)
			{
				flag = true;
				if (index == 0)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.Gun);//GunTest
				}
				else if (index == 1)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.PistolM17);//PistolM17, JueJi
				}
				else if (index == 2)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.RifleM416);//RifleM416，JueJi
				}

				color = new Color32(16,194,198,255);
				button.transform.Find("right/arrow").GetComponent<Image>().sprite = arrowImages[1];
				button.GetComponent<Image>().material = materialGreen;
			}
			else
			{
				color = new Color32(0,0,0,255);
				button.transform.Find("right/arrow").GetComponent<Image>().sprite = arrowImages[0];
				button.GetComponent<Image>().material = materialGrey;
			}
			button.transform.Find("right/title").GetComponent<Text>().color = color;
		}

		if (flag)
		{
			AudioMgr.ins.PlayBtn();
			ViewManager2.getGameObjectAndShowView("Home/ConnectGuidanceView").GetComponent<ConnectGuidanceView>().showTextipInfrared();
            BluetoothAim.ins.NeedDecryption = true;
		}
	}

	/// <summary>
	/// Applies the same selection without the sound, the guide view or the decryption change, for
	/// callers that only need to sync the display.
	/// </summary>
	public void OnChangeSmartArcheryButtonState(int index){
		for (int i = 0; i < smartArcheryButtons.Count; i++)
		{
			var button = smartArcheryButtons[i];
			Color32 color;
			if (index == i)
			{
				if (index == 0)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.Gun);//GunTest
				}
				else if (index == 1)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.PistolM17);//PistolM17, JueJi
				}
				else if (index == 2)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.RifleM416);//RifleM416，JueJi
				}

				color = new Color32(16,194,198,255);
				button.transform.Find("right/arrow").GetComponent<Image>().sprite = arrowImages[1];
				button.GetComponent<Image>().material = materialGreen;
			}
			else
			{
				color = new Color32(0,0,0,255);
				button.transform.Find("right/arrow").GetComponent<Image>().sprite = arrowImages[0];
				button.GetComponent<Image>().material = materialGrey;
			}
			button.transform.Find("right/title").GetComponent<Text>().color = color;
		}
	}

    public void OnClick_Back()
	{
        Debug.Log("SmartGunView OnClick_Back");
		AudioMgr.ins.PlayBtn();
		ViewManager<ViewMgr>.Instance.DestroyView<SmartGunView>();
	}
}
