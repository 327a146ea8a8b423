/*
 * Turns a hex colour string such as "#FF8000" or "0xFF8000CC" into a Unity colour, first stripping
 * the "0x" and "#" prefixes.
 */
using UnityEngine;

namespace WildAttack
{
    public class ColorUtils : Singleton<ColorUtils>
    {
        public static Color HexToColor(string hex)
        {
            hex = hex.Replace("0x", string.Empty);
            hex = hex.Replace("#", string.Empty);

            byte a = 255;
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

            // Only an eight-digit string sets alpha from its last two digits; six digits leave it
            // at 255, fully opaque.
            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            }

            return new Color32(r, g, b, a);
        }
    }
}
