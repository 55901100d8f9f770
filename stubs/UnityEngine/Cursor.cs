// Stand-in for UnityEngine.Cursor: remembers the cursor texture so `show` can print it.
namespace UnityEngine
{
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        internal static Texture2D Texture;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Texture = texture;
        }

        internal static void Reset() => Texture = null;
    }
}
