using UnityEngine;

/// <summary>
/// Frost over FruitMaster's camera image: the shader lays a frosted layer on the picture by
/// FrostAmount (0 = clear), which GamingManager fades in and out while the fruits are frozen.
/// </summary>
public class FrostEffect : PostEffectsBase
{
    [Range(0f, 1f)]
    public float FrostAmount;

    private Material _frostMaterial;

    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        Material material = CheckShaderAndCreateMaterial(shader, ref _frostMaterial);
        if (material != null && FrostAmount > 0)
        {
            material.SetFloat("_FrostAmount", FrostAmount);
            Graphics.Blit(src, dest, material);
        }
        else
        {
            Graphics.Blit(src, dest);
        }
    }
}
