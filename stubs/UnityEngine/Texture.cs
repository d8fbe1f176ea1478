// Stand-in for the Unity engine: textures kept as plain pixel arrays, and sprites over them.
using System;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        readonly Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public int width { get; }

        public int height { get; }

        /// <summary>Sets one pixel; (0, 0) is the bottom-left. Points outside are ignored.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < width && y >= 0 && y < height)
            {
                _pixels[y * width + x] = color;
            }
        }

        /// <summary>Reads one pixel; coordinates outside are clamped to the edge.</summary>
        public Color GetPixel(int x, int y)
        {
            x = Math.Max(0, Math.Min(width - 1, x));
            y = Math.Max(0, Math.Min(height - 1, y));
            return _pixels[y * width + x];
        }

        /// <summary>Nothing to upload here: pixels are read straight from memory.</summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Samples at normalized (u, v), blending the four nearest pixels. Pixel i has its
        /// center at (i + 0.5) / width; outside the centers the edge pixels are repeated.
        /// </summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f;
            float y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x);
            int y0 = (int)Math.Floor(y);
            float tx = x - x0;
            float ty = y - y0;
            Color bottom = Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color top = Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Lerp(bottom, top, ty);
        }

        static Color Lerp(Color a, Color b, float t)
        {
            return new Color(
                a.r + (b.r - a.r) * t,
                a.g + (b.g - a.g) * t,
                a.b + (b.b - a.b) * t,
                a.a + (b.a - a.a) * t);
        }
    }

    public class Sprite : Object
    {
        Sprite(Texture2D texture, Rect rect)
        {
            this.texture = texture;
            textureRect = rect;
        }

        public Texture2D texture { get; }

        /// <summary>Where the sprite lies in its texture, in pixels; nothing is packed here.</summary>
        public Rect textureRect { get; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite(texture, rect);
        }
    }
}
