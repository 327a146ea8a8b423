// Stand-in for the Unity engine's TextGenerator (UnityEngine): lays text out in a rectangle and counts the characters that fit.
// There are no glyphs here, so the stand-in font's characters advance half the font size, wide (CJK) characters a whole one,
// and a line is the font size times the line spacing high; lines wrap at the rectangle's width.
namespace UnityEngine
{
    public class TextGenerator
    {
        public int characterCountVisible { get; private set; }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            int size = settings.fontSize;
            characterCountVisible = CountVisible(str, size, settings);
            if (settings.resizeTextForBestFit)
            {
                while (characterCountVisible < str.Length && size > 1)
                {
                    size--;
                    characterCountVisible = CountVisible(str, size, settings);
                }
            }
            return true;
        }

        internal static float Advance(char c, float fontSize)
        {
            return c >= '\u1100' ? fontSize : fontSize * 0.5f;
        }

        // The characters that fit before the lines run past the rectangle's height.
        private static int CountVisible(string str, int fontSize, TextGenerationSettings settings)
        {
            float scale = settings.scaleFactor > 0f ? settings.scaleFactor : 1f;
            float size = fontSize * scale;
            float width = settings.generationExtents.x * scale;
            float lineHeight = size * (settings.lineSpacing > 0f ? settings.lineSpacing : 1f);
            int maxLines = lineHeight > 0f ? Mathf.FloorToInt(settings.generationExtents.y * scale / lineHeight) : 0;
            int line = 0;
            float x = 0f;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                float advance = c == '\n' ? 0f : Advance(c, size);
                if (c == '\n' || (x > 0f && x + advance > width))
                {
                    line++;
                    x = 0f;
                }
                if (line >= maxLines)
                {
                    return i;
                }
                x += advance;
            }
            return str.Length;
        }

        // The width of the longest line, unwrapped, and the height of the lines when wrapped at width.
        internal static Vector2 PreferredSize(string str, float fontSize, float lineSpacing, float width)
        {
            float longest = 0f;
            float lineWidth = 0f;
            float x = 0f;
            int lines = 1;
            foreach (char c in str)
            {
                if (c == '\n')
                {
                    lines++;
                    x = 0f;
                    lineWidth = 0f;
                    continue;
                }
                float advance = Advance(c, fontSize);
                lineWidth += advance;
                longest = Mathf.Max(longest, lineWidth);
                if (x > 0f && x + advance > width)
                {
                    lines++;
                    x = 0f;
                }
                x += advance;
            }
            return new Vector2(longest, lines * fontSize * lineSpacing);
        }
    }
}
