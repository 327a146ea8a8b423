/*
 * Opens a webcam one frame after start. On each frame the camera delivers a new image, it copies
 * the pixels into a CPU-side Texture2D and applies brightness and contrast from ScreenLocate.Main
 * unless DebugOnCALRAREXDemo is set. It then passes that texture to
 * ScreenLocate.Main.setUVCTexture and shows ScreenLocate.Main.getUVCTexture in rawImage. The
 * width, height and fps fields are the requested values before opening and are overwritten with
 * the live camera's values afterwards. Only one camera may be open: OnClick_Open refuses while a
 * texture exists, so OnClick_Close must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class CALRAREXWebCamera : MonoBehaviour
{
    public RawImage rawImage;
    public RawImage rawImageSize;

    public MaintainAspectRatio maintainAspectRatio;

    WebCamTexture _webCamTexture;
    public WebCamTexture webCamTexture { get => _webCamTexture; set => _webCamTexture = value; }

    /// <summary>
    /// If this index is past the device list, OnClick_Open resets it to 0 for good. For example, 1
    /// with one device gives Length 1 &lt; 2, so device 0 opens.
    /// </summary>
    public int cameraIndex = 1;
    public int width = 1280;
    public int height = 720;
    public int fps = 60;


    public Text logText;

    public Transform mParent;

    public Vector2 Size { get => new Vector2(width, height); }
    IEnumerator Start()
    {
        // Defers opening to the end of the first frame, after every Start call of that frame has
        // run.
        yield return new WaitForEndOfFrame();
        OnClick_Open();
    }
    void Awake()
    {
        
    }
    Texture2D adjustedTexture;
    void Update()
    {
        // Frames with no new camera data skip the pixel copy and texture upload.
        if (_webCamTexture && _webCamTexture.didUpdateThisFrame)
        {
            // The device may deliver a size other than the one requested, so the fields track the
            // live texture. fps keeps the requested rate, not a measured one.
            width = _webCamTexture.width;
            height = _webCamTexture.height;
            fps = (int)_webCamTexture.requestedFPS;
            // rawImageSize receives whatever rawImage showed until now, which is last frame's
            // processed texture, before AdjustSize runs.
            rawImageSize.texture = rawImage.texture;
            maintainAspectRatio.AdjustSize();
            
            AdjustTexture();
            // rawImage shows what ScreenLocate.Main returns, not adjustedTexture directly.
            ScreenLocate.Main.setUVCTexture = adjustedTexture;
            rawImage.texture = ScreenLocate.Main.getUVCTexture;
        }
    }
    /// <summary>
    /// Row-major, using the current live width. With width 1280, i = 2565 gives y = 2 and x = 5.
    /// </summary>
    public Vector2Int IndexToCoord(int i)
    {
        int y = i / (width);
        int x = i % (width);
        return new Vector2Int(x, y);
    }
    /// <summary>
    /// Inverse of IndexToCoord: (2 * 1280) + 5 = 2565.
    /// </summary>
    public int CoordToIndex(int x, int y)
    {
        return (y * width) + x;
    }

    /// <summary>
    /// Needs an open texture, because it reads the device name from it. The parameters shadow the
    /// fields, so the fields change only when Update next reads the new texture. No fps is passed
    /// here.
    /// </summary>
    public void AdjustResolution(int width, int height)
    {
        _webCamTexture.Stop();
        _webCamTexture = new WebCamTexture(_webCamTexture.deviceName, width, height);
        _webCamTexture.Play();
        Debug.Log("[CALRAREXWebCamera] 分辨率调整: " + _webCamTexture.width + "×" + _webCamTexture.height);
    }
    /// <summary>
    /// The texture is not assigned to rawImage here; Update does that once frames arrive. Device
    /// names are appended to logText on every call.
    /// </summary>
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
            for (int i = 0; i < devices.Length; i++)
            {
                Debug.Log($"devices[{i}].name:" + devices[i].name);
                logText.text += $"devices[{i}].name:" + devices[i].name + "\n";
            }
            if (devices.Length == 0)
            {
                Debug.LogError("开启失败，没找到可用的摄像头！");
                return;
            }

            if (devices.Length < cameraIndex+1)
            {
                Debug.Log("<color=yellow>开启失败，没有对应序号的摄像头！ 尝试启动默认摄像头</color>");
                cameraIndex = 0;
            }
            // Opens the device with the current width, height and fps fields as the request, then
            // hands the texture to ScreenLocate.Main.WebCamIsReady.
            string deviceName = devices[cameraIndex].name;
            _webCamTexture = new WebCamTexture(deviceName, width, height, fps);
            _webCamTexture.Play();
            Debug.Log("CALRAREXWebCamera fps：" + fps + ",size:[" + width + "," + height + "]");
            ScreenLocate.Main.WebCamIsReady(_webCamTexture);
            Debug.Log($"CALRAREXWebCamera成功开启摄像头name：" + deviceName + ",size:[" + _webCamTexture.width + "," + _webCamTexture.height + "]");
        }
        else
        {
            Debug.LogError("开启失败，用户未授予摄像头权限！");
        }
    }
    /// <summary>
    /// Unlike OnClick_Open, this skips the permission check and the ScreenLocate.Main notification.
    /// It shows the raw texture until Update swaps in the processed one.
    /// </summary>
    public void newWebCamTexture(string name)
    {
        // Stops and replaces any open texture.
        if (_webCamTexture != null)
            _webCamTexture.Stop();
        _webCamTexture = new WebCamTexture(name, width, height, fps);
        // 开启摄像头
        _webCamTexture.Play();
        // 显示：RawImage组件
        if (rawImage)
        {
            rawImage.texture = _webCamTexture;
        }
    }
    /// <summary>
    /// Setting the field to null stops Update's processing and lets OnClick_Open run again.
    /// </summary>
    public void OnClick_Close()
    {
        if (_webCamTexture != null)
        {
            // 关闭摄像头
            _webCamTexture.Stop();
            _webCamTexture = null;
            // 清空：RawImage组件
            if (rawImage)
            {
                rawImage.texture = null;
            }
            Debug.Log("成功关闭摄像头");
        }
    }

    /// <summary>
    /// Opens the positioning view marked as entered from this component, then resets
    /// ScreenLocate.Main's screen identification.
    /// </summary>
    public void OnClick_ScreenLocateManual()
    {
        ViewManager2.ShowTestInfraredScreenPositioningView(mParent).GetComponent<InfraredScreenPositioningView>().enterFromCalrarexWebCamera = true;
        ScreenLocate.Main.ResetScreenIdentification();
    }

    /// <summary>
    /// Stretches each channel around mid-grey by 1 + contrast, then shifts it by brightness. For r
    /// = 200 (0.784), contrast 0.5 and brightness 0.1: (0.284 * 1.5) + 0.6 = 1.026, clamped to 255.
    /// A contrast of -1 makes every channel 0.5 + brightness. Alpha is untouched, and the byte cast
    /// truncates.
    /// </summary>
    void AdjustBrightnessContrast(Color32[] pixels, float brightness, float contrast)
    {
        float adjustedContrast = 1 + contrast;
        for (int i = 0; i < pixels.Length; i++)
        {
            Color32 pixel = pixels[i];
            float r = pixel.r / 255f;
            float g = pixel.g / 255f;
            float b = pixel.b / 255f;

            // 应用对比度和亮度调整
            r = Mathf.Clamp01((r - 0.5f) * adjustedContrast + 0.5f + brightness);
            g = Mathf.Clamp01((g - 0.5f) * adjustedContrast + 0.5f + brightness);
            b = Mathf.Clamp01((b - 0.5f) * adjustedContrast + 0.5f + brightness);

            pixel.r = (byte)(r * 255f);
            pixel.g = (byte)(g * 255f);
            pixel.b = (byte)(b * 255f);

            pixels[i] = pixel;
        }
    }

    void AdjustTexture()
    {
        Color32[] pixels = _webCamTexture.GetPixels32();
        if (!ScreenLocate.Main.DebugOnCALRAREXDemo)
            AdjustBrightnessContrast(pixels, ScreenLocate.Main.pcBrightness, ScreenLocate.Main.pcContrast);

        // The texture is recreated only when the camera size changes and is reused otherwise.
        if (adjustedTexture == null || adjustedTexture.width != _webCamTexture.width || adjustedTexture.height != _webCamTexture.height)
        {
            adjustedTexture = new Texture2D(_webCamTexture.width, _webCamTexture.height);
        }
        adjustedTexture.SetPixels32(pixels);
        // Apply uploads the CPU-side pixels so the GPU copy matches.
        adjustedTexture.Apply();

    }
}
