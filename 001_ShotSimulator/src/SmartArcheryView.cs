/*
 * Lets the user choose which bow device to aim with. Each serialized button maps by its list
 * position to a device type set on AimHandler. The chosen button is drawn highlighted and the rest
 * plain, and then the connection guide opens. Start wires the buttons and builds the two material
 * copies that every later highlight pass depends on. OnChangeSmartArcheryButtonState repeats the
 * highlight and device choice without sound or navigation, for callers that only need to show a
 * choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using VelnoVel;

public class SmartArcheryView : ViewBase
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
            if (CommonConfig.StandaloneModeOrPlatformB) {
                // 独立模式下隐藏前三个按钮
                if (i < 3) {
                    smartArcheryButtons[i].gameObject.SetActive(false);
                }
            }

			// index copies i so that each listener captures its own value instead of the shared
			// loop variable.
			var index = i;
			smartArcheryButtons[i].onClick.AddListener(() =>
			{
                AudioMgr.ins.PlayBtn();
				OnChangeSmartArcheryButton(index);
			});
		}

		// Both materials are copies, so changing the green copy's border colour leaves the source
		// asset untouched. The grey copy keeps the source values.
		materialGrey = Instantiate(lineMaterial);
		materialGreen = Instantiate(lineMaterial);
		materialGreen.SetColor("_BorderColor", new Color32(16,194,198,255));
	}

	private void OnChangeSmartArcheryButton(int index)
	{
		// flag records whether index matched any button. An index outside the list leaves every
		// button grey and opens no guide.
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
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.HOUYI);//light shoot
				}
				else if (index == 1)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.HOUYI2);//peak shot
				}
				else if (index == 2)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.ARTEMIS);//CrystalBow
				}
                else if (index == 3)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.HOUYIPRO);//HouYI_Pro
				}
                else if (index == 4)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.ARTEMISPRO);//Artemis_Pro
				}
				else if (index == 5)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.HOUYI3);//HouYiBase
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
            //弓切换需判断是否需要解密
            BluetoothAim.ins.NeedDecryption = false;
            // Index 3 opens the guide through the call that returns its object so the infrared tip
            // can be shown; every other index opens it plainly.
            if (index == 3) {
                ViewManager2.getGameObjectAndShowView("Home/ConnectGuidanceView").GetComponent<ConnectGuidanceView>().showTextipInfrared();
            } else {
                ViewManager2.ShowView("Home/ConnectGuidanceView");
            }
		}
	}

	/// <summary>
	/// Applies the same highlight and device choice as the click handler, but without the click
	/// sound, the decryption change or the guide view. It needs Start to have run first because it
	/// uses the materials Start creates.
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
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.HOUYI);//light shoot
				}
				else if (index == 1)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.HOUYI2);//peak shot
				}
				else if (index == 2)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.ARTEMIS);//CrystalBow
				}
                else if (index == 3)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.HOUYIPRO);//HouYI_Pro
				}
                else if (index == 4)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.ARTEMISPRO);//Artemis_Pro
				}
				else if (index == 5)
				{
					AimHandler.ins.SetTempAimDeviceType(AimDeviceType.HOUYI3);//HouYiBase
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
        Debug.Log("SmartArcheryView OnClick_Back");
        AudioMgr.ins.PlayBtn();
		ViewManager<ViewMgr>.Instance.DestroyView<SmartArcheryView>();
	}
}
