// Stand-in for UnityEngine (Unity's engine API): asset types. TextAsset holds the text or bytes of a
// resource file; the art types (Texture2D, Sprite, Material, Shader) are blank holders that keep
// their size or what is set on them and draw nothing.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes ?? new byte[0];
        }

        /// <summary>The file as UTF-8 text (a byte order mark is left out).</summary>
        public string text
        {
            get
            {
                var offset = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, offset, _bytes.Length - offset);
            }
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads the size from a PNG header; other data gives 8x8, like Unity's error texture.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            width = 8;
            height = 8;
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        private Texture2D _texture;
        private Rect _rect;

        internal static Sprite create(Texture2D texture)
        {
            return new Sprite
            {
                _texture = texture,
                _rect = new Rect(0f, 0f, texture.width, texture.height),
                name = texture.name
            };
        }

        public Texture2D texture
        {
            get { return _texture; }
        }

        public Rect rect
        {
            get { return _rect; }
        }

        /// <summary>The size in world units at 100 pixels per unit, centred (Unity's default import).</summary>
        public Bounds bounds
        {
            get { return new Bounds(Vector3.zero, new Vector3(_rect.width / 100f, _rect.height / 100f, 0f)); }
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>A blank shader of that name (no shader is compiled in the stand-in).</summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Shader shader { get; set; }
    }
}
