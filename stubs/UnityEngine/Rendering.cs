// Stand-in for Unity's renderers and graphics assets (Renderer, SpriteRenderer, Material, Sprite, Texture2D,
// RenderTexture): they hold their state and nothing is drawn. Texture2D keeps its pixels (row 0 at the bottom, as in
// Unity), reads them from the active RenderTexture and encodes/decodes PNG through the StbImageWriteSharp/StbImageSharp
// packages. A RenderTexture holds the pixels that Camera.Render clears it to.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Renderer : Component
    {
        [SerializeField] private Material m_Material;

        [NonSerialized] private bool _ownMaterial;

        /// <summary>This renderer's own copy of the shared material, made on first use as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material();
                    _ownMaterial = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                _ownMaterial = true;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public Sprite sprite;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureScale = Vector2.one;

        /// <summary>
        /// This stub allows a material to be created with no arguments, whereas Unity's Material
        /// constructors take a Shader or another Material.
        /// </summary>
        public Material()
        {
        }

        public Material(Material source)
        {
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureScale = source.mainTextureScale;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// This stub stores only the texture and ignores rect, pivot, pixelsPerUnit and extrude,
        /// whereas Unity keeps them on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0) =>
            new Sprite
            {
                texture = texture
            };
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        internal readonly Color[] Pixels;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            Pixels = new Color[width * height];
        }

        public static RenderTexture active { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// This stub ignores textureFormat and mipChain and always holds one level of Color pixels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != _pixels.Length)
                throw new ArgumentException("Texture2D.SetPixels: size of data does not match the texture size");
            Array.Copy(colors, _pixels, colors.Length);
        }

        public Color[] GetPixels() => (Color[])_pixels.Clone();

        /// <summary>Copies the source rect of the active RenderTexture to (destX, destY) of this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                    _pixels[(destY + y) * width + destX + x] = from.Pixels[((int)source.y + y) * from.width + (int)source.x + x];
            }
        }

        /// <summary>
        /// Apply does nothing in this stub because nothing is drawn, so pixel writes are visible at
        /// once; in Unity, Apply uploads pending pixel changes to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = _pixels[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    data[i] = c.r;
                    data[i + 1] = c.g;
                    data[i + 2] = c.b;
                    data[i + 3] = c.a;
                }
            }

            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        /// <summary>Decodes a PNG or JPG; the texture takes the image's size. False when the data is not an image.</summary>
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }

            Resize(image.Width, image.Height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    _pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            }
            return true;
        }

        private void Resize(int newWidth, int newHeight)
        {
            width = newWidth;
            height = newHeight;
            _pixels = new Color[newWidth * newHeight];
        }
    }
}
