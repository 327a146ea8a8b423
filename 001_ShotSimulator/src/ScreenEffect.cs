/*
 * Camera post-process that writes brightness, saturation and contrast (each 0 to 4, default 1)
 * into a shader material on every rendered frame and blits the screen through it. If the material
 * is missing, the frame is copied through unchanged.
 */
using UnityEngine;

public class ScreenEffect : MonoBehaviour
{
    [Range(0.0f, 4.0f)]
    public float brightness = 1.0f;
    [Range(0.0f, 4.0f)]
    public float saturation = 1.0f;
    [Range(0.0f, 4.0f)]
    public float contrast = 1.0f;

    private Material material;

    // Start is called before the first frame update
    void Start()
    {
        material = new Material(Shader.Find("MyShader/BrightnessSaturationContrast"));
        // Keeps the runtime-created material out of saved scenes.
        material.hideFlags = HideFlags.DontSave;
    }

    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        //后处理
        if (material != null)
        {
            material.SetFloat("_Brightness", brightness);
            material.SetFloat("_Saturation", saturation);
            material.SetFloat("_Contrast", contrast);

            Graphics.Blit(src, dest, material);
        }
        else
        {
            Graphics.Blit(src, dest);
        }
    }
}
