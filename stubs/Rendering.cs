// Stand-in for the Unity engine: camera, materials, shaders and textures. No renderer is rebuilt:
// a camera's Render only clears its target to the background colour.
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32, RGB24 }

	public enum FilterMode { Point, Bilinear, Trilinear }

	public enum ScaleMode { StretchToFill, ScaleToFit }

	public class Camera : Behaviour
	{
		/// <summary>
		/// Fixed at 1024 by 768 in this stub, unlike Unity, where these follow the camera's
		/// viewport on screen.
		/// </summary>
		public int pixelWidth { get { return 1024; } }
		public int pixelHeight { get { return 768; } }
		public Rect pixelRect { get { return new Rect(0f, 0f, pixelWidth, pixelHeight); } }

		public Color backgroundColor;
		public float fieldOfView = 60f;
		public RenderTexture targetTexture;

		public void Render()
		{
			if (targetTexture != null)
				for (int i = 0; i < targetTexture.pixels.Length; i++)
					targetTexture.pixels[i] = backgroundColor;
		}
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		// Makes or returns the shader with that name.
		public static Shader Find(string name)
		{
			// Unity returns null for a name that no shader has, while this stub never returns
			// null.
			lock (shaders)
			{
				Shader shader;
				if (!shaders.TryGetValue(name, out shader))
					shaders[name] = shader = new Shader { name = name };
				return shader;
			}
		}
	}

	// File-watcher events run on another thread, so each access takes the lock.
	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		// A property exists once something has set it, a texture even when it is null.
		public bool HasProperty(string name)
		{
			// Unity answers from the properties the shader declares instead.
			lock (this)
				return textures.ContainsKey(name) || floats.ContainsKey(name);
		}

		public Texture GetTexture(string name)
		{
			Texture texture;
			lock (this)
				textures.TryGetValue(name, out texture);
			return texture;
		}

		public void SetTexture(string name, Texture value)
		{
			lock (this)
				textures[name] = value;
		}

		public float GetFloat(string name)
		{
			float value;
			lock (this)
				floats.TryGetValue(name, out value);
			return value;
		}

		public void SetFloat(string name, float value)
		{
			lock (this)
				floats[name] = value;
		}
	}

	// Pixels run row by row from the bottom left, as in Unity.
	public class Texture : Object
	{
		public int width, height;
		public FilterMode filterMode = FilterMode.Bilinear;
		public int anisoLevel = 1;
		internal Color[] pixels;

		internal Texture(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth) : base(width, height)
		{
		}
	}

	public class Texture2D : Texture
	{
		TextureFormat format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		/// <summary>
		/// The mipmap argument is ignored in this stub. Unity builds a mip chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : base(width, height)
		{
			this.format = format;
		}

		public Color GetPixel(int x, int y)
		{
			return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			pixels[y * width + x] = color;
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			colors.CopyTo(pixels, 0);
		}

		/// <summary>
		/// Does nothing in this stub, since reads use the pixel array directly. Unity uploads the
		/// changed pixels to the GPU here.
		/// </summary>
		public void Apply(bool updateMipmaps)
		{
		}

		// Reads from RenderTexture.active.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, from.pixels[((int)source.y + y) * from.width + (int)source.x + x]);
		}

		public byte[] EncodeToPNG()
		{
			int channels = format == TextureFormat.RGB24 ? 3 : 4;
			byte[] data = new byte[width * height * channels];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[(height - 1 - y) * width + x];
					float[] values = { c.r, c.g, c.b, c.a };
					for (int i = 0; i < channels; i++)
						data[(y * width + x) * channels + i] = (byte)(Mathf.Clamp01(values[i]) * 255f + 0.5f);
				}
			MemoryStream png = new MemoryStream();
			new ImageWriter().WritePng(data, width, height, channels == 3 ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
			return png.ToArray();
		}

		internal static Texture2D Decode(byte[] bytes)
		{
			ImageResult image = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			Texture2D texture = new Texture2D(image.Width, image.Height);
			for (int y = 0; y < image.Height; y++)
				for (int x = 0; x < image.Width; x++)
				{
					int i = ((image.Height - 1 - y) * image.Width + x) * 4;
					texture.SetPixel(x, y, new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f));
				}
			return texture;
		}
	}

	public static class Resources
	{
		// Nothing is held that could be freed.
		public static void UnloadUnusedAssets()
		{
		}
	}
}
