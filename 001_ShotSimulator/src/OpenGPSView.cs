/*
 * Polls the Android location setting every 0.1 seconds while this object exists, and as soon as it
 * reports enabled, destroys the view and fires onOpened. The Java handles created in Start are
 * used by every poll. OnDestroy disposes those handles and clears the static instance and the
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OpenGPSView : MonoBehaviour
{
	public static OpenGPSView Init()
	{
		return null;
	}

	public System.Action onOpened;

	AndroidJavaClass _clsU3D;
	AndroidJavaObject _objCtx;
	AndroidJavaClass _objGPSTool;

	private static OpenGPSView ins;

    private float time;

	private void Awake()
	{
		ins = this;
	}

	void Start()
	{
		_clsU3D = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		_objCtx = _clsU3D.GetStatic<AndroidJavaObject>("currentActivity");
		_objGPSTool = new AndroidJavaClass("com.example.valsanialib.GPSTool");
	}

	void OnDestroy()
    {
		if (ins == this) {
			ins = null;
		}
		
		if (_objGPSTool != null)
		{
			_objGPSTool.Dispose();
			_objGPSTool = null;
		}
		if (_objCtx != null)
		{
			_objCtx.Dispose();
			_objCtx = null;
		}
		if (_clsU3D != null)
		{
			_clsU3D.Dispose();
			_clsU3D = null;
		}
		onOpened = null;
    }

    void Update()
    {
        time += Time.deltaTime;
        // The timer resets to zero instead of subtracting 0.1, so a long frame triggers one check,
        // not several.
        if (time > 0.1f)
        {
            time = 0;
            CheckOpenGPS();
        }
    }

	private void CheckOpenGPS()
	{
		bool isOpen = _objGPSTool.CallStatic<bool>("hasOpenGPS", _objCtx);
		if (isOpen)
		{
			Destroy(gameObject);
			Debug.Log("onOpenGPS");
            if (onOpened != null) { onOpened(); }
			Debug.Log("onOpenGPS-Callback-Invoke");
		}
	}

	private void GoToOpenGPS() {
	}
}
