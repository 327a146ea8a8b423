/*
 * Start reads whatever texture rawImage holds back into a CPU texture, shows a corrected version
 * in rawImage1, and copies its pixels into a second texture shown in rawImage2. OnClick_Open
 * starts the first webcam at a requested 1280x720 and 30 fps. After that, Update replaces
 * rawImage1 with a fresh readable copy on each new camera frame, and pressing Space writes the
 * corrected copy to rawImage3. Every GPU-to-CPU copy follows the same steps: blit into a temporary
 * render texture, make it active, call ReadPixels and Apply, restore the previous active target,
 * then release the temporary.
 */
using Unity.Collections;
using UnityEngine;
using UnityEngine.UI;
using CALRAREX.Unity;

/// <summary>
/// Test harness that copies camera frames into readable textures and feeds them to
/// Extension.calrarexAutoLight with the argument 10. Each RawImage shows one stage: live, copy, raw
/// pixel copy, corrected.
/// </summary>
public class Test : MonoBehaviour
{
    public RawImage rawImage;
    public RawImage rawImage1;
    public RawImage rawImage2;
    public RawImage rawImage3;
    
    private WebCamTexture _webCamTexture;
    private Texture2D mUVCTexture2DTemp;
    private Texture2D externalTexture;
    private Texture2D texture2D;
    private Texture2D m_SourceTexture;
    private Texture2D m_TargetTexture;

    // Start is called before the first frame update
    void Start()
    {
        CreateTextureIfNeeded(rawImage.texture);
        // Corrects the snapshot just taken; once the camera runs, Update overwrites rawImage1 with
        // live copies.
        rawImage1.texture = Extension.calrarexAutoLight(m_SourceTexture, 10);
        if (m_SourceTexture != null)
        {
            // Both textures were created at the same size in RGBA32, so one running index covers
            // width*height pixels in each. The w/h loop order only counts iterations and does not
            // change which pixel maps to which.
            NativeArray<Color32> targetPixels = m_TargetTexture.GetPixelData<Color32>(0);
            NativeArray<Color32> sourcePixels = m_SourceTexture.GetPixelData<Color32>(0);
            
            int index = 0;
            for (int w = 0; w < m_SourceTexture.width; w++)
            {
                for (int h = 0; h < m_SourceTexture.height; h++)
                {
                    targetPixels[index] = sourcePixels[index];
                    index += 1;
                }
            }
            // Uploads the edited pixel array to the GPU so rawImage2 shows the copy.
            m_TargetTexture.Apply();
        }
    }

    public void OnClick_Open ()
    {
        // Refuses to open a camera while a camera texture already exists.
        if (null != _webCamTexture)
        {
            Debug.LogError("开启失败，请先关闭正在使用的摄像头！");
            return;
        }
        
        // Only checks the webcam permission; it does not ask for it.
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            WebCamDevice[] devices = WebCamTexture.devices;
            for (int i = 0; i < devices.Length; i++)
            {
                Debug.Log("devices[" + i + "].name:" + devices[i].name);
            }
            if (devices.Length == 0)
            {
                Debug.LogError("开启失败，没找到可用的摄像头！");
                return;
            }
            // Always uses the first listed device; the log lines above show which device that was.
            string deviceName = devices[0].name;
            // The size and frame rate are requests, and the device may deliver something else.
            _webCamTexture = new WebCamTexture(deviceName, 1280, 720, 30);
            _webCamTexture.Play();
            if (rawImage)
            {
                rawImage.texture = _webCamTexture;    
            }

            Debug.Log("成功开启摄像头 " + deviceName);
        }
        else
        {
            Debug.LogError("开启失败，用户未授予摄像头权限！");
        }
    }

    private void Update()
    {
        // didUpdateThisFrame skips the readback on frames where the camera delivered nothing new.
        if (_webCamTexture && _webCamTexture.didUpdateThisFrame)
        {
            if (texture2D != null)
            {
                // TextureToTexture2D2 allocates a new texture on every call, so the previous copy
                // is destroyed first to keep memory from growing frame by frame.
                Destroy(texture2D);
            }
            // rawImage.texture is the webcam texture assigned in OnClick_Open.
            texture2D = TextureToTexture2D2(rawImage.texture);
            // Capture image
            rawImage1.texture = texture2D;
        }
        
        if (Input.GetKeyDown(KeyCode.Space) && texture2D != null)
        {
            Debug.Log("Input.GetKeyDown(KeyCode.Space)");
            // Destroys whatever rawImage3 showed before it is replaced.
            if (rawImage3.texture != null)
                DestroyImmediate(rawImage3.texture);
            rawImage3.texture = Extension.calrarexAutoLight(texture2D, 10);
        }
    }
    
    
    /// <summary>
    /// Wraps the native GPU handle of rawImage's texture as a Texture2D, without copying pixels,
    /// and shows it in rawImage1. The size and the handle both come from rawImage.texture.
    /// </summary>
    public void CreateExternalTextureIfNeeded(Texture texture)
    {
        if (externalTexture != null)
        {
            DestroyImmediate(externalTexture);   
        }
        externalTexture = Texture2D.CreateExternalTexture(rawImage.texture.width, rawImage.texture.height,
            TextureFormat.RGBA32, false, true, rawImage.texture.GetNativeTexturePtr());
        rawImage1.texture = externalTexture;
    }
    
    /// <summary>
    /// Reuses the texture2D field, which is created only once at the size of the first input.
    /// </summary>
    private Texture2D TextureToTexture2D(Texture texture)
    {
        if (texture2D == null)
        {
            texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false, true);
        }
        
        // ReadPixels reads from RenderTexture.active, so the current target is saved here and
        // restored afterwards.
        RenderTexture saveActive = RenderTexture.active;
        // Linear read/write here and the linear flag on the Texture2D keep pixel values from being
        // sRGB-converted during the copy.
        RenderTexture renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear);
        Graphics.Blit(texture, renderTexture);
        RenderTexture.active = renderTexture;

        texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        texture2D.Apply();
        RenderTexture.active = saveActive;
        RenderTexture.ReleaseTemporary(renderTexture);
        return texture2D;
    }
    
    /// <summary>
    /// Unlike TextureToTexture2D, this allocates a new texture on every call. The local variable
    /// hides the field, and the caller owns the result and must destroy it, as Update does.
    /// </summary>
    private Texture2D TextureToTexture2D2(Texture texture)
    {
        Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false, true);
        RenderTexture saveActive = RenderTexture.active;
        RenderTexture renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear);
        Graphics.Blit(texture, renderTexture);
        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        texture2D.Apply();
        RenderTexture.active = saveActive;
        RenderTexture.ReleaseTemporary(renderTexture);
        return texture2D;
    }
    
    /// <summary>
    /// m_SourceTexture is made once and then refilled from texture on each call. m_TargetTexture is
    /// destroyed and recreated blank at texture's size on each call, then handed to rawImage2.
    /// </summary>
    private void CreateTextureIfNeeded(Texture texture)
    {
        if (m_SourceTexture == null)
        {
            m_SourceTexture = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false, true);
        }
        
        var renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear);
        Graphics.Blit(texture, renderTexture);
        var saveActive = RenderTexture.active;
        RenderTexture.active = renderTexture;
        m_SourceTexture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        m_SourceTexture.Apply();
        RenderTexture.active = saveActive;
        RenderTexture.ReleaseTemporary(renderTexture);
        
        if (m_TargetTexture != null)
        {
            DestroyImmediate(m_TargetTexture);
            m_TargetTexture = null;
        }
            
        if (m_TargetTexture == null)
        {
            m_TargetTexture = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false, true);
            // Clamp keeps sampling at the edges from wrapping to the opposite side.
            m_TargetTexture.wrapMode = TextureWrapMode.Clamp;
            rawImage2.texture = m_TargetTexture;
        }
    }
    
    /// <summary>
    /// The output keeps the source size. It returns a new readable RGBA32 copy, or null when the
    /// source is null.
    /// </summary>
    private static Texture2D ResizeTexture(Texture source)
    {
        if( source != null )
        {
            int width  = source.width;
            int height = source.height;

            RenderTexture rt  = RenderTexture.GetTemporary( width, height, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear );
            Graphics.Blit( source, rt );
            RenderTexture oldRT = RenderTexture.active;
            RenderTexture.active = rt;
            var texture = new Texture2D( width, height, TextureFormat.RGBA32, false, true );
            texture.ReadPixels( new Rect( 0, 0, width, height ), 0, 0 );
            texture.Apply();
            RenderTexture.active = oldRT;
            RenderTexture.ReleaseTemporary( rt );
            return texture;
        }
        return null;
    }

    private Texture2D CreateTextureBySetGetPixels(Texture2D sourceTexture)
    {
        if (sourceTexture != null)
        {
            var mip = 0;
            // GetPixels needs a CPU-readable source and returns float colors for the whole mip
            // level.
            Color[] pixels = sourceTexture.GetPixels(mip);
            Texture2D newTexture = new Texture2D(sourceTexture.width, sourceTexture.height, sourceTexture.format, false);
            newTexture.SetPixels(pixels);
            newTexture.Apply();
            return newTexture;
        }
        Debug.LogWarning("Texture is null");
        return null;
    }
    
    private Texture2D CreateTextureByRawData(Texture2D sourceTexture)
    {
        if (sourceTexture != null)
        {
            Texture2D newTexture = new Texture2D(sourceTexture.width, sourceTexture.height, sourceTexture.format, false);
            // The raw buffer layout depends on size, format and mip count. The new texture copies
            // the size and format and has a single mip level.
            newTexture.LoadRawTextureData(sourceTexture.GetRawTextureData());
            newTexture.Apply();
            return newTexture;
        }
        Debug.LogWarning("Texture is null");
        return null;
    }
}
