// Stand-in for UnityEngine.Color, Color32, ColorUtility and Gradient: colours as Unity computes them.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        /// <summary>
        /// Any index other than 0, 1 or 2 reads or writes a here, whereas Unity's Color indexer
        /// throws IndexOutOfRangeException for an index outside 0 to 3.
        /// </summary>
        public float this[int i] { get => i switch { 0 => r, 1 => g, 2 => b, _ => a }; set { switch (i) { case 0: r = value; break; case 1: g = value; break; case 2: b = value; break; default: a = value; break; } } }

        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color grey => gray;
        public static Color clear => new Color(0f, 0f, 0f, 0f);
        public static Color orange => new Color(1f, 0.64705884f, 0f, 1f);

        public float maxColorComponent => Mathf.Max(Mathf.Max(r, g), b);

        public static Color Lerp(Color x, Color y, float t) { t = Mathf.Clamp01(t); return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t); }
        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
        public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
        public static Color operator *(Color x, float f) => new Color(x.r * f, x.g * f, x.b * f, x.a * f);
        public static Color operator *(float f, Color x) => x * f;
        public static Color operator /(Color x, float f) => new Color(x.r / f, x.g / f, x.b / f, x.a / f);
        public static bool operator ==(Color x, Color y) => (Vector4)x == (Vector4)y;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
        public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

        public static void RGBToHSV(Color rgb, out float h, out float s, out float v)
        {
            var max = rgb.maxColorComponent;
            var min = Mathf.Min(Mathf.Min(rgb.r, rgb.g), rgb.b);
            var delta = max - min;
            v = max;
            s = max > 0f ? delta / max : 0f;
            if (delta <= 0f) { h = 0f; return; }
            if (max == rgb.r) h = (rgb.g - rgb.b) / delta;
            else if (max == rgb.g) h = 2f + (rgb.b - rgb.r) / delta;
            else h = 4f + (rgb.r - rgb.g) / delta;
            h /= 6f;
            if (h < 0f) h += 1f;
        }

        public static Color HSVToRGB(float h, float s, float v) => HSVToRGB(h, s, v, true);
        public static Color HSVToRGB(float h, float s, float v, bool hdr)
        {
            if (s == 0f) return new Color(v, v, v);
            var h6 = (h - Mathf.Floor(h)) * 6f;
            var i = (int)h6;
            var f = h6 - i;
            float p = v * (1f - s), q = v * (1f - s * f), t = v * (1f - s * (1f - f));
            var c = i switch { 0 => new Color(v, t, p), 1 => new Color(q, v, p), 2 => new Color(p, v, t), 3 => new Color(p, q, v), 4 => new Color(t, p, v), _ => new Color(v, p, q) };
            if (!hdr) { c.r = Mathf.Clamp01(c.r); c.g = Mathf.Clamp01(c.g); c.b = Mathf.Clamp01(c.b); }
            return c;
        }

        public bool Equals(Color o) => r == o.r && g == o.g && b == o.b && a == o.a;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    [Serializable]
    public struct Color32 : IEquatable<Color32>
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        /// <summary>
        /// Any index other than 0, 1 or 2 reads or writes a here, whereas Unity's Color32 indexer
        /// throws IndexOutOfRangeException for an index outside 0 to 3.
        /// </summary>
        public byte this[int i] { get => i switch { 0 => r, 1 => g, 2 => b, _ => a }; set { switch (i) { case 0: r = value; break; case 1: g = value; break; case 2: b = value; break; default: a = value; break; } } }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        private static byte ToByte(float f) => (byte)Mathf.Round(Mathf.Clamp01(f) * 255f);
        public bool Equals(Color32 o) => r == o.r && g == o.g && b == o.b && a == o.a;
        public override bool Equals(object obj) => obj is Color32 c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGBA(Color c) { Color32 c32 = c; return $"{c32.r:X2}{c32.g:X2}{c32.b:X2}{c32.a:X2}"; }

        public static bool TryParseHtmlString(string s, out Color color)
        {
            color = Color.white;
            if (string.IsNullOrEmpty(s)) return false;
            switch (s.ToLowerInvariant())
            {
                case "red": color = Color.red; return true;
                case "green": color = Color.green; return true;
                case "blue": color = Color.blue; return true;
                case "white": color = Color.white; return true;
                case "black": color = Color.black; return true;
                case "yellow": color = Color.yellow; return true;
                case "cyan": color = Color.cyan; return true;
                case "magenta": color = Color.magenta; return true;
                case "grey": case "gray": color = Color.gray; return true;
                case "orange": color = Color.orange; return true;
                case "clear": color = Color.clear; return true;
            }
            if (s[0] != '#') return false;
            var hex = s.Substring(1);
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(System.Linq.Enumerable.Select(hex, ch => new string(ch, 2)));
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha; public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// These are public arrays here, so changing an element in place changes the gradient at
        /// once; in Unity, colorKeys and alphaKeys are properties whose getter returns a copy, and
        /// new keys apply only through the setter.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };


        /// <summary>
        /// This always blends linearly between the two keys around time; the stub has no mode
        /// setting, whereas Unity's Gradient also offers GradientMode.Fixed, which does not blend.
        /// </summary>
        public Color Evaluate(float time)
        {
            var c = Sample(colorKeys, k => k.time, k => (Vector4)k.color, time);
            c.w = Sample(alphaKeys, k => k.time, k => new Vector4(k.alpha, 0f, 0f, 0f), time).x;
            return c;
        }

        private static Vector4 Sample<T>(T[] keys, Func<T, float> at, Func<T, Vector4> value, float time)
        {
            if (keys == null || keys.Length == 0) return Vector4.one;
            if (time <= at(keys[0])) return value(keys[0]);
            for (var i = 1; i < keys.Length; i++)
                if (time <= at(keys[i]))
                {
                    var t = Mathf.InverseLerp(at(keys[i - 1]), at(keys[i]), time);
                    return value(keys[i - 1]) + (value(keys[i]) - value(keys[i - 1])) * t;
                }
            return value(keys[keys.Length - 1]);
        }
    }
}
