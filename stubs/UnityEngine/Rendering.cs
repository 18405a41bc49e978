// Stand-in for the Unity engine (UnityEngine): Camera, renderers, materials, sprites and textures.
// There is no renderer: cameras draw nothing, a RenderTexture is blank. Texture2D keeps its pixels
// (row 0 = bottom) and reads and writes PNG through ImageSharp.
using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32, RGBA32, RGB24 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum RenderTextureFormat { ARGB32, Default }

	public class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public RenderTexture targetTexture { get; set; }
		public int pixelWidth => targetTexture ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture ? targetTexture.height : Screen.height;
		public float aspect => (float)pixelWidth / pixelHeight;

		// The first active, enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (var g in Host.objects)
					if (g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
				return null;
			}
		}

		// Orthographic projection, camera rotation ignored.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float u = 2 * orthographicSize / pixelHeight;
			return new Vector3(c.x + (p.x - pixelWidth / 2f) * u, c.y + (p.y - pixelHeight / 2f) * u, c.z + p.z);
		}

		public void Render() { }
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
	}

	public class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; } = true;
		public Material material { get => mat ??= new Material(); set => mat = value; }
		public int sortingOrder { get; set; }
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		// The sprite's size in units (pixels / pixelsPerUnit) times the world scale, as an axis-aligned box.
		public override Bounds bounds
		{
			get
			{
				if (!sprite) return base.bounds;
				Vector3 s = transform.lossyScale;
				float w = sprite.rect.width / sprite.pixelsPerUnit * Math.Abs(s.x), h = sprite.rect.height / sprite.pixelsPerUnit * Math.Abs(s.y);
				double r = transform.WA * Math.PI / 180;
				float c = (float)Math.Abs(Math.Cos(r)), n = (float)Math.Abs(Math.Sin(r));
				return new Bounds(transform.position, new Vector3(w * c + h * n, w * n + h * c, 0));
			}
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }

		/// <summary>
		/// The pivot is dropped and not stored, so bounds always centre on the transform; in Unity
		/// the pivot sets the sprite's origin and shifts its bounds.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
			new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; } = 1;
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
		public bool Create() => true;
		public void Release() { }
	}

	public class Texture2D : Texture
	{
		Color[] px;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// format and mipChain are ignored: pixels stay full float Colors, so GetPixel returns
		/// exactly what SetPixel stored, where Unity's 8-bit formats round each channel.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			Init(width, height);
		}

		void Init(int w, int h)
		{
			width = w;
			height = h;
			px = new Color[w * h];
		}

		internal Texture2D Copy()
		{
			var t = new Texture2D(width, height) { name = name, filterMode = filterMode, anisoLevel = anisoLevel };
			t.px = (Color[])px.Clone();
			return t;
		}

		// Reads outside the texture are clamped to its edge; writes outside it are dropped.
		public Color GetPixel(int x, int y) => px[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) px[y * width + x] = color;
		}
		public Color[] GetPixels() => (Color[])px.Clone();
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) Array.Copy(px, (y + j) * width + x, r, j * blockWidth, blockWidth);
			return r;
		}
		public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++) Array.Copy(colors, j * blockWidth, px, (y + j) * width + x, blockWidth);
		}

		// Copies from RenderTexture.active (or the screen): both are blank here, so this writes
		// transparent black, clipped to the source and to this texture.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			var rt = RenderTexture.active;
			int sw = rt ? rt.width : Screen.width, sh = rt ? rt.height : Screen.height;
			int sx = (int)Math.Floor(source.x), sy = (int)Math.Floor(source.y);
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					if (sx + i >= 0 && sy + j >= 0 && sx + i < sw && sy + j < sh) SetPixel(destX + i, destY + j, Color.clear);
		}

		/// <summary>
		/// Does nothing here, since there is no GPU copy to upload.
		/// </summary>
		public void Apply() { }
		public bool Reinitialize(int width, int height) { Init(width, height); return true; }

		public byte[] EncodeToPNG()
		{
			var data = new Rgba32[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color32 c = px[(height - 1 - y) * width + x];
					data[y * width + x] = new Rgba32(c.r, c.g, c.b, c.a);
				}
			using var img = Image.LoadPixelData(data, width, height);
			var ms = new MemoryStream();
			img.SaveAsPng(ms);
			return ms.ToArray();
		}

		public bool LoadImage(byte[] data)
		{
			// Data that is not a readable image throws from ImageSharp here; Unity's LoadImage
			// returns false instead.
			using var img = Image.Load<Rgba32>(data);
			var all = new Rgba32[img.Width * img.Height];
			img.CopyPixelDataTo(all);
			Init(img.Width, img.Height);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					var c = all[(height - 1 - y) * width + x];
					px[y * width + x] = new Color32(c.R, c.G, c.B, c.A);
				}
			return true;
		}
	}
}
