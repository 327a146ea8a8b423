// Stand-in for the Unity engine's Sprite (UnityEngine): a rectangle of a texture, in pixels, with a pivot.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        // A blank placeholder, as Resources gives for art: no texture and an empty rectangle.
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public Vector2 pivot { get; private set; }

        // pivot is given relative to the rectangle (0..1) and kept in pixels, as Unity does.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
            };
        }
    }
}
