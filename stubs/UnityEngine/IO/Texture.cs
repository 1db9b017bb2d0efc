// Stand-in for UnityEngine.Texture, Texture2D and TextureFormat (Unity 4 API shape), written from their callers: a real RGBA pixel buffer.
namespace UnityEngine {
    public enum TextureFormat {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13,
        PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36, BGRA32 = 37
    }

    public class Texture : Object {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture {
        byte[] pixels;   // RGBA, 4 bytes a pixel, rows from the bottom (y = 0) up, as Unity counts them
        TextureFormat fmt;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
            fmt = format;
            Allocate(width, height);
        }

        void Allocate(int w, int h) {
            base.width = System.Math.Max(0, w);
            base.height = System.Math.Max(0, h);
            pixels = new byte[base.width * base.height * 4];
            if (!HasAlpha(fmt)) for (int i = 3; i < pixels.Length; i += 4) pixels[i] = 255;
        }

        static bool HasAlpha(TextureFormat f) {
            return !(f == TextureFormat.RGB24 || f == TextureFormat.RGB565 || f == TextureFormat.DXT1 || f == TextureFormat.PVRTC_RGB2
                || f == TextureFormat.PVRTC_RGB4 || f == TextureFormat.ETC_RGB4 || f == TextureFormat.ATC_RGB4);
        }

        static byte ToByte(float v) { return (byte)System.Math.Round(System.Math.Clamp(v, 0f, 1f) * 255f); }

        int Index(int x, int y) {
            // Out-of-range coordinates are always clamped here, whereas Unity clamps or repeats
            // them according to the texture's wrap mode.
            x = System.Math.Clamp(x, 0, width - 1);
            y = System.Math.Clamp(y, 0, height - 1);
            return (y * width + x) * 4;
        }

        public Color GetPixel(int x, int y) {
            if (width == 0 || height == 0) return new Color(0f, 0f, 0f, 0f);
            int i = Index(x, y);
            return new Color(pixels[i] / 255f, pixels[i + 1] / 255f, pixels[i + 2] / 255f, pixels[i + 3] / 255f);
        }

        public void SetPixel(int x, int y, Color color) {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            int i = (y * width + x) * 4;
            pixels[i] = ToByte(color.r); pixels[i + 1] = ToByte(color.g); pixels[i + 2] = ToByte(color.b);
            pixels[i + 3] = HasAlpha(fmt) ? ToByte(color.a) : (byte)255;
        }

        /// <summary>
        /// Does nothing in this stub, because the pixel array is already the texture; in Unity,
        /// Apply uploads changed pixels to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        // There is no rendered screen: the region read comes back black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) {
            int w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 1f));
        }

        public byte[] EncodeToPNG() { return Png.Encode(width, height, pixels, HasAlpha(fmt)); }

        // PNG bytes are decoded (8-bit, non-interlaced); JPEG gives a blank texture of the image's size; anything else fails.
        public bool LoadImage(byte[] data) {
            int w, h;
            byte[] rgba;
            if (Png.TryDecode(data, out w, out h, out rgba)) {
                fmt = TextureFormat.ARGB32;
                base.width = w; base.height = h; pixels = rgba;
                return true;
            }
            // Unity decodes the JPEG's pixels, which this stub never does.
            if (Png.TryJpegSize(data, out w, out h)) {
                fmt = TextureFormat.RGB24;
                Allocate(w, h);
                return true;
            }
            return false;
        }
    }
}
