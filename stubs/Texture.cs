// Stand-in for the Unity engine's Texture2D, Sprite and SpriteRenderer. Pixels are kept in
// memory with a bottom-left origin; PNG, JPG and TGA are written by StbImageWriteSharp, EXR by a
// plain uncompressed scanline writer below. Nothing is drawn.
using System;
using System.IO;
using System.Text;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        readonly Color[] pixels;

        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        /// <summary>
        /// Here a coordinate outside the texture throws or reads a pixel of another row, while
        /// Unity clamps or repeats it according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[y * width + x];
        /// <summary>Uploads to the graphics card in the engine; nothing to do here.</summary>
        public void Apply() { }

        public byte[] EncodeToPNG() => Encode((writer, data, stream) => writer.WritePng(data, width, height, ColorComponents.RedGreenBlueAlpha, stream));
        public byte[] EncodeToJPG() => Encode((writer, data, stream) => writer.WriteJpg(data, width, height, ColorComponents.RedGreenBlueAlpha, stream, 75));
        public byte[] EncodeToTGA() => Encode((writer, data, stream) => writer.WriteTga(data, width, height, ColorComponents.RedGreenBlueAlpha, stream));

        /// <summary>RGBA bytes, top row first, so that the file is upright.</summary>
        byte[] Encode(Action<ImageWriter, byte[], Stream> write)
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var color = GetPixel(x, height - 1 - y);
                    int i = (y * width + x) * 4;
                    data[i] = ToByte(color.r);
                    data[i + 1] = ToByte(color.g);
                    data[i + 2] = ToByte(color.b);
                    data[i + 3] = ToByte(color.a);
                }
            using (var stream = new MemoryStream())
            {
                write(new ImageWriter(), data, stream);
                return stream.ToArray();
            }
        }

        static byte ToByte(float value) => (byte)Math.Round(Mathf.Clamp(value, 0, 1) * 255);

        /// <summary>An OpenEXR file: one part, scanlines without compression, 32-bit float
        /// channels A, B, G, R, top row first.</summary>
        public byte[] EncodeToEXR()
        {
            using (var stream = new MemoryStream())
            using (var file = new BinaryWriter(stream))
            {
                file.Write(20000630);
                file.Write(2);
                Attribute(file, "channels", "chlist", 18 * 4 + 1, () =>
                {
                    foreach (var channel in "ABGR")
                    {
                        file.Write(new[] { (byte)channel, (byte)0 });
                        file.Write(2);
                        file.Write(0);
                        file.Write(1);
                        file.Write(1);
                    }
                    file.Write((byte)0);
                });
                Attribute(file, "compression", "compression", 1, () => file.Write((byte)0));
                foreach (var window in new[] { "dataWindow", "displayWindow" })
                    Attribute(file, window, "box2i", 16, () => { file.Write(0); file.Write(0); file.Write(width - 1); file.Write(height - 1); });
                Attribute(file, "lineOrder", "lineOrder", 1, () => file.Write((byte)0));
                Attribute(file, "pixelAspectRatio", "float", 4, () => file.Write(1f));
                Attribute(file, "screenWindowCenter", "v2f", 8, () => { file.Write(0f); file.Write(0f); });
                Attribute(file, "screenWindowWidth", "float", 4, () => file.Write(1f));
                file.Write((byte)0);
                int lineSize = 8 + width * 4 * 4;
                long tableEnd = stream.Position + 8L * height;
                for (int y = 0; y < height; y++) file.Write(tableEnd + (long)y * lineSize);
                for (int y = 0; y < height; y++)
                {
                    file.Write(y);
                    file.Write(width * 4 * 4);
                    int row = height - 1 - y;
                    foreach (Func<Color, float> channel in new Func<Color, float>[] { c => c.a, c => c.b, c => c.g, c => c.r })
                        for (int x = 0; x < width; x++) file.Write(channel(GetPixel(x, row)));
                }
                file.Flush();
                return stream.ToArray();
            }
        }

        static void Attribute(BinaryWriter file, string name, string type, int size, Action value)
        {
            file.Write(Encoding.ASCII.GetBytes(name + "\0" + type + "\0"));
            file.Write(size);
            value();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot arguments are ignored in this stub, while a Unity sprite keeps them
        /// as its rect and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = "" };
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Vector2 size { get; set; }
        public int sortingOrder { get; set; }
    }
}
