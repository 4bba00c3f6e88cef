// Stand-in for UnityEngine.Material, Shader, Texture and Texture2D: a material's shader, colour, texture and queue;
// a texture keeps its pixels (rows bottom-up, as in Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		/// <summary>A shader by name; as with Unity's built-in shaders, a "Transparent" one draws in queue 3000, others in 2000 (Geometry).</summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if(!_shaders.TryGetValue(name, out shader)) {
				_shaders[name] = shader = new Shader { name = name, renderQueue = name.Contains("Transparent") ? 3000 : 2000 };
			}
			return shader;
		}

		public int renderQueue { get; private set; }
	}

	public class Material : Object
	{
		int _renderQueue = -1;

		public Material(Shader shader)
		{
			if(shader == null) {
				throw new ArgumentNullException("shader", "Creating a material requires a shader");
			}
			this.shader = shader;
			name = string.Empty;
			color = Color.white;
		}

		public Shader shader { get; set; }
		public Color color { get; set; }
		public Texture mainTexture { get; set; }
		public int renderQueue { get { return _renderQueue >= 0 ? _renderQueue : shader.renderQueue; } set { _renderQueue = value; } }
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color32[] _pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			name = string.Empty;
			_pixels = new Color32[width * height];
		}

		public Color32[] GetPixels32() { return (Color32[])_pixels.Clone(); }

		public Color32 GetPixel(int x, int y) { return _pixels[y * width + x]; }

		public void SetPixels32(Color32[] colors)
		{
			if(colors.Length != _pixels.Length) {
				throw new ArgumentException("SetPixels32 needs " + _pixels.Length + " pixels, got " + colors.Length);
			}
			_pixels = (Color32[])colors.Clone();
		}

		/// <summary>Uploads to the GPU in Unity; here the pixels are already where they are read.</summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
	}
}
