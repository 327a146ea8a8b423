/*
 * Returns the cached material when it already uses the given shader, otherwise creates a new
 * unsaved material. Returns null when the shader is missing or unsupported.
 */
using UnityEngine;
using LitJson;

public class PostEffectsBase : MonoBehaviour
{
    public Shader shader;
    Material _material;
    protected Material CheckShaderAndCreateMaterial(Shader shader, ref Material material)
    {
        if (shader == null)
        {
            return null;
        }
        if (shader.isSupported == false)
        {
            return null;
        }

        if (material && material.shader == shader)

        {
            return material;
        }

        material = new Material(shader);
        material.hideFlags = HideFlags.DontSave;
        return material;
    }

}
