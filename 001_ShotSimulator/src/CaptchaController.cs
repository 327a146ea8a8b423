using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VelnoVel;

/// <summary>
/// Makes image captchas: a random 4-digit code drawn with noise into a texture.
/// </summary>
public class CaptchaController : Singleton<CaptchaController>
{
    private const int Width = 120;
    private const int Height = 40;
    private const int Cell = 5;

    /// <summary>
    /// Digits 0 to 9 in a 3 by 5 grid, one row of 3 bits per entry, top row first.
    /// </summary>
    private static readonly int[][] Glyphs = new int[][]
    {
        new int[] { 7, 5, 5, 5, 7 }, new int[] { 2, 6, 2, 2, 7 }, new int[] { 7, 1, 7, 4, 7 },
        new int[] { 7, 1, 7, 1, 7 }, new int[] { 5, 5, 7, 1, 1 }, new int[] { 7, 4, 7, 1, 7 },
        new int[] { 7, 4, 7, 5, 7 }, new int[] { 7, 1, 1, 1, 1 }, new int[] { 7, 5, 7, 5, 7 },
        new int[] { 7, 5, 7, 1, 7 },
    };

    /// <summary>
    /// Shows a new captcha in target and hands its code to callback.
    /// </summary>
    public IEnumerator GetCaptcha(Image target, Action<int> callback)
    {
        int code = UnityEngine.Random.Range(1000, 10000);
        Texture2D texture = new Texture2D(Width, Height);
        Color[] pixels = new Color[Width * Height];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = UnityEngine.Random.value < 0.08f ? Color.gray : Color.white;
        }
        string digits = code.ToString();
        for (int d = 0; d < digits.Length; d++)
        {
            int[] glyph = Glyphs[digits[d] - '0'];
            int left = 10 + d * 27 + UnityEngine.Random.Range(0, 4);
            int top = Height - 6 - UnityEngine.Random.Range(0, 4);
            for (int row = 0; row < 5; row++)
            {
                for (int col = 0; col < 3; col++)
                {
                    if ((glyph[row] & (4 >> col)) == 0)
                    {
                        continue;
                    }
                    for (int y = 0; y < Cell; y++)
                    {
                        for (int x = 0; x < Cell; x++)
                        {
                            pixels[(top - row * Cell - y) * Width + left + col * Cell + x] = Color.black;
                        }
                    }
                }
            }
        }
        texture.SetPixels(pixels);
        texture.Apply();
        target.sprite = Sprite.Create(texture, new Rect(0, 0, Width, Height), new Vector2(0.5f, 0.5f));
        callback?.Invoke(code);
        yield break;
    }
}
