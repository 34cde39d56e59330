// Stand-in for Unity's value types and small services: vectors, colours, Random, fonts, sprites and
// textures, and the Android bridge (which only logs its calls: there is no Android here).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        /// <summary>
        /// Here t is not clamped, so a t outside 0 to 1 extrapolates past a or b, whereas Unity's
        /// Vector3.Lerp clamps t to 0..1 and only LerpUnclamped does not.
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color32(Color c) => new Color32(To(c.r), To(c.g), To(c.b), To(c.a));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        static byte To(float v) => (byte)Math.Round(Math.Clamp(v, 0, 1) * 255);
        public static Color32 Lerp(Color32 a, Color32 b, float t)
        {
            t = t < 0 ? 0 : t > 1 ? 1 : t;
            return new Color32((byte)(a.r + (b.r - a.r) * t), (byte)(a.g + (b.g - a.g) * t), (byte)(a.b + (b.b - a.b) * t), (byte)(a.a + (b.a - a.a) * t));
        }
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public struct GradientColorKey { }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0, 0, 0, 1);
            // Only #RRGGBB and #RRGGBBAA parse here; Unity also accepts the short #RGB and #RGBA
            // forms and colour names such as red.
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#' || (htmlString.Length != 7 && htmlString.Length != 9)
                || !uint.TryParse(htmlString.Substring(1), NumberStyles.HexNumber, null, out var v)) return false;
            if (htmlString.Length == 7) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>min inclusive, max exclusive, as Unity's int form.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot argument is ignored here, while Unity stores it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect, name = texture?.name };
    }

    public struct CharacterInfo
    {
        public int advance;
    }

    /// <summary>A plain font: every character is as wide as the font size.</summary>
    public class Font : Object
    {
        int size;
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font { name = fontname, size = size };
        /// <summary>
        /// Does nothing here, whereas Unity renders the requested characters into the font texture.
        /// </summary>
        public void RequestCharactersInTexture(string characters) { }
        /// <summary>
        /// Returns true for any character, requested or not, whereas Unity returns false for a
        /// character not yet in the font texture.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info)
        {
            info = new CharacterInfo { advance = size };
            return true;
        }
    }

    public class AndroidJavaObject
    {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public virtual void Call(string methodName, params object[] args) => Debug.Log("AndroidJavaObject " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    }
}
