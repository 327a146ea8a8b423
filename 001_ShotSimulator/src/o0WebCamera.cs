/*
 * Opens the first webcam at start and forwards each new frame to an InfraredIdentification.
 * Through the static DebugImage list, any code can place textures into this component's six
 * RawImages by index. Keys 1–4 run LocateScreen(30, 30), show the Background as white or black, or
 * hide it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class o0WebCamera : MonoBehaviour
{
    /// <summary>
    /// Start fills this in order, so indices 0–5 are rawImage through rawImage6.
    /// </summary>
    public static List<RawImage> DebugImage = new List<RawImage>();

    /// <summary>
    /// Indices at or past the count are ignored. The image's previous texture is destroyed, so the
    /// list owns any texture passed in.
    /// </summary>
    public static void DebugTexture(int index, Texture texture)
    {
        if (index >= DebugImage.Count)
            return;
        Destroy(DebugImage[index].texture);
        DebugImage[index].texture = texture;
    }

    public RawImage rawImage;
    public RawImage rawImage2;
    public RawImage rawImage3;
    public RawImage rawImage4;
    public RawImage rawImage5;
    public RawImage rawImage6;

    WebCamTexture _webCamTexture;
    public WebCamTexture webCamTexture { get => _webCamTexture; }

    public int width = 1280;
    public int height = 720;
    public int fps = 60;

    /// <summary>
    /// Null hides the Background, and a color shows it in that color. The objects are looked up by
    /// name on every call.
    /// </summary>
    public static void SetScreen(Color? color = null)
    {
        var screen = GameObject.Find("WebCameraView").GetComponent<RectTransform>().Find("Background").GetComponent<RectTransform>();
        screen.gameObject.SetActive(color != null);
        screen.GetComponent<RawImage>().color = color ?? Color.black;
    }
    zaldarel.Project.InfraredIdentification o0InfraredIdentification;

    void Start()
    {
        DebugImage.Add(this.rawImage);
        DebugImage.Add(this.rawImage2);
        DebugImage.Add(this.rawImage3);
        DebugImage.Add(this.rawImage4);
        DebugImage.Add(this.rawImage5);
        DebugImage.Add(this.rawImage6);
        // Built from the requested 1280×720 fields, since the camera has not opened yet.
        o0InfraredIdentification = new zaldarel.Project.InfraredIdentification(new zaldarel.Geometry2D.Vector<int>(width, height));
        this.OnClick_Open();
    }
    void Update()
    {
        if (_webCamTexture)
        {
            // These fields are refreshed every frame, not only on new frames.
            width = _webCamTexture.width;
            height = _webCamTexture.height;
            fps = (int)_webCamTexture.requestedFPS;
            if (_webCamTexture.didUpdateThisFrame)
            {
                o0InfraredIdentification.Update(_webCamTexture);
            }
        }
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            o0InfraredIdentification.LocateScreen(30, 30);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            SetScreen(Color.white);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            SetScreen(Color.black);
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            SetScreen();
        }
    }
    public void OnClick_Open()
    {
        if (_webCamTexture != null)
        {
            Debug.LogError("开启失败，请先关闭正在使用的摄像头！");
            return;
        }
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            WebCamDevice[] devices = WebCamTexture.devices;
            if (devices.Length == 0)
            {
                Debug.LogError("开启失败，没找到可用的摄像头！");
                return;
            }
            // Always device 0; this class has no index setting.
            string deviceName = devices[0].name;
            _webCamTexture = new WebCamTexture(deviceName, width, height, fps);
            _webCamTexture.Play();
            if (rawImage)
            {
                rawImage.texture = _webCamTexture;
            }
            Debug.Log($"成功开启摄像头 {deviceName}");
        }
        else
        {
            Debug.LogError("开启失败，用户未授予摄像头权限！");
        }
    }
    /// <summary>
    /// Clearing the field lets OnClick_Open open a camera again.
    /// </summary>
    public void OnClick_Close()
    {
        if (_webCamTexture != null)
        {
            _webCamTexture.Stop();
            _webCamTexture = null;
            if (rawImage)
            {
                rawImage.texture = null;
            }
            Debug.Log("成功关闭摄像头");
        }
    }
}
