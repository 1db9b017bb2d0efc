// Stand-in helper (no Unity counterpart) for Texture2D.EncodeToPNG/LoadImage: PNG writing and reading, JPEG size sniffing.
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
    internal static class Png {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] crcTable;

        static uint Crc(byte[] type, byte[] data) {
            if (crcTable == null) {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++) {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in type) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            foreach (byte b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        static void WriteUInt(Stream s, uint v) {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static void Chunk(Stream s, string type, byte[] data) {
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            WriteUInt(s, (uint)data.Length);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            WriteUInt(s, Crc(t, data));
        }

        // rgba: rows bottom-up (Unity's order); the PNG rows go top-down. Filter 0 on every row.
        internal static byte[] Encode(int width, int height, byte[] rgba, bool alpha) {
            int channels = alpha ? 4 : 3;
            MemoryStream raw = new MemoryStream();
            for (int row = 0; row < height; row++) {
                int y = height - 1 - row;
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) {
                    int i = (y * width + x) * 4;
                    raw.Write(rgba, i, channels);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);

            MemoryStream ihdr = new MemoryStream();
            WriteUInt(ihdr, (uint)width); WriteUInt(ihdr, (uint)height);
            ihdr.WriteByte(8); ihdr.WriteByte((byte)(alpha ? 6 : 2)); ihdr.WriteByte(0); ihdr.WriteByte(0); ihdr.WriteByte(0);

            MemoryStream png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static int ReadInt(byte[] d, int at) { return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3]; }

        internal static bool IsPng(byte[] d) {
            if (d == null || d.Length < 8) return false;
            for (int i = 0; i < 8; i++) if (d[i] != Signature[i]) return false;
            return true;
        }

        // 8-bit grey, grey+alpha, RGB, RGBA and palette images, non-interlaced, all five filters. Output rows bottom-up.
        internal static bool TryDecode(byte[] d, out int width, out int height, out byte[] rgba) {
            width = height = 0; rgba = null;
            if (!IsPng(d)) return false;
            int colorType = -1, depth = 0, interlace = 0;
            byte[] palette = null, trns = null;
            MemoryStream idat = new MemoryStream();
            int pos = 8;
            try {
                while (pos + 8 <= d.Length) {
                    int len = ReadInt(d, pos);
                    string type = System.Text.Encoding.ASCII.GetString(d, pos + 4, 4);
                    int data = pos + 8;
                    if (len < 0 || data + len > d.Length) return false;
                    if (type == "IHDR") {
                        width = ReadInt(d, data); height = ReadInt(d, data + 4);
                        depth = d[data + 8]; colorType = d[data + 9]; interlace = d[data + 12];
                    } else if (type == "PLTE") {
                        palette = new byte[len]; System.Array.Copy(d, data, palette, 0, len);
                    } else if (type == "tRNS") {
                        trns = new byte[len]; System.Array.Copy(d, data, trns, 0, len);
                    } else if (type == "IDAT") {
                        idat.Write(d, data, len);
                    } else if (type == "IEND") break;
                    pos = data + len + 4;
                }
                if (depth != 8 || interlace != 0 || width <= 0 || height <= 0) return false;
                int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
                if (channels == 0 || (colorType == 3 && palette == null)) return false;

                int stride = width * channels;
                byte[] raw = new byte[(stride + 1) * height];
                idat.Position = 0;
                using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress)) {
                    int got = 0, n;
                    while (got < raw.Length && (n = zs.Read(raw, got, raw.Length - got)) > 0) got += n;
                    if (got < raw.Length) return false;
                }

                byte[] cur = new byte[stride], prev = new byte[stride];
                rgba = new byte[width * height * 4];
                for (int row = 0; row < height; row++) {
                    int src = row * (stride + 1);
                    int filter = raw[src];
                    for (int i = 0; i < stride; i++) {
                        int x = raw[src + 1 + i];
                        int a = i >= channels ? cur[i - channels] : 0;
                        int b = prev[i];
                        int c = i >= channels ? prev[i - channels] : 0;
                        switch (filter) {
                            case 0: break;
                            case 1: x += a; break;
                            case 2: x += b; break;
                            case 3: x += (a + b) >> 1; break;
                            case 4: {
                                int p = a + b - c, pa = System.Math.Abs(p - a), pb = System.Math.Abs(p - b), pc = System.Math.Abs(p - c);
                                x += pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                                break;
                            }
                            default: return false;
                        }
                        cur[i] = (byte)x;
                    }
                    int y = height - 1 - row;
                    for (int px = 0; px < width; px++) {
                        int o = (y * width + px) * 4, s = px * channels;
                        byte r, g, bl, al = 255;
                        switch (colorType) {
                            case 0: r = g = bl = cur[s]; if (trns != null && trns.Length >= 2 && trns[1] == cur[s]) al = 0; break;
                            case 2:
                                r = cur[s]; g = cur[s + 1]; bl = cur[s + 2];
                                if (trns != null && trns.Length >= 6 && trns[1] == r && trns[3] == g && trns[5] == bl) al = 0;
                                break;
                            case 3: {
                                int k = cur[s];
                                if (3 * k + 2 >= palette.Length) return false;
                                r = palette[3 * k]; g = palette[3 * k + 1]; bl = palette[3 * k + 2];
                                if (trns != null && k < trns.Length) al = trns[k];
                                break;
                            }
                            case 4: r = g = bl = cur[s]; al = cur[s + 1]; break;
                            default: r = cur[s]; g = cur[s + 1]; bl = cur[s + 2]; al = cur[s + 3]; break;
                        }
                        rgba[o] = r; rgba[o + 1] = g; rgba[o + 2] = bl; rgba[o + 3] = al;
                    }
                    byte[] t = prev; prev = cur; cur = t;
                }
                return true;
            } catch (System.Exception e) when (e is InvalidDataException || e is System.IndexOutOfRangeException) {
                rgba = null;
                return false;
            }
        }

        // JPEG: the size from the first start-of-frame marker.
        internal static bool TryJpegSize(byte[] d, out int width, out int height) {
            width = height = 0;
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int pos = 2;
            while (pos + 4 <= d.Length) {
                if (d[pos] != 0xFF) return false;
                int marker = d[pos + 1];
                if (marker == 0xFF) { pos++; continue; }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { pos += 2; continue; }
                int len = (d[pos + 2] << 8) | d[pos + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
                    if (pos + 9 > d.Length) return false;
                    height = (d[pos + 5] << 8) | d[pos + 6];
                    width = (d[pos + 7] << 8) | d[pos + 8];
                    return width > 0 && height > 0;
                }
                if (marker == 0xD9 || marker == 0xDA) return false;
                pos += 2 + len;
            }
            return false;
        }
    }
}
