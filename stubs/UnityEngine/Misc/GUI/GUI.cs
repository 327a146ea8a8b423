// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine): controls in GUI coordinates (origin at the top left of
// the screen). There is no screen: the controls drawn in the current frame are kept as a list, a Button reports a left
// click released inside it, and a HorizontalSlider follows the mouse while the left button is held inside it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        private static readonly List<KeyValuePair<Rect, string>> s_Drawn = new List<KeyValuePair<Rect, string>>();
        private static int s_DrawnFrame = -1;

        private static void Draw(Rect position, string text)
        {
            if (s_DrawnFrame != Time.frameCount)
            {
                s_Drawn.Clear();
                s_DrawnFrame = Time.frameCount;
            }
            s_Drawn.Add(new KeyValuePair<Rect, string>(position, text));
        }

        private static Vector2 mouse
        {
            get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); }
        }

        public static void Label(Rect position, string text)
        {
            Draw(position, text);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Draw(position, text);
        }

        public static bool Button(Rect position, string text)
        {
            Draw(position, text);
            return Input.GetMouseButtonUp(0) && position.Contains(mouse);
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            Draw(position, value.ToString());
            if (Input.GetKey(KeyCode.Mouse0) && position.Contains(mouse) && position.width > 0f)
            {
                return Mathf.Lerp(leftValue, rightValue, (mouse.x - position.x) / position.width);
            }
            return value;
        }
    }
}
