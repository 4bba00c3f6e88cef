using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

// The Patch UI's data at run time: the atlases, fonts and strings of the PatchResources (a prefab in Resources)
// in ULocale's current language, the atlas textures, and the materials and meshes the caches draw with.
public class PatchWorker
{
	public enum TextureFlags
	{
		None,
		Alpha
	}

	[Serializable]
	public class Atlas
	{
		public static Texture2D _nullTexture = new Texture2D(1, 1);

		public string _name;
		public Rect[] _maps;
		public Vector2 _size;
		public float[] _widths = new float[0];
		public float[] _heights = new float[0];
		[NonSerialized]
		public Texture2D[] _textures = new Texture2D[0];
		public int _quality;
		public int _format;
		public bool _dynamic;
		public bool _persistent;
		[NonSerialized]
		bool[] _owned = new bool[0];
		[NonSerialized]
		Dictionary<int, GCHandle> _locks = new Dictionary<int, GCHandle>();

		public Atlas(string name) : this(name, Vector2.zero, new Rect[0])
		{
		}

		public Atlas(string name, Vector2 size, Rect[] maps)
		{
			_name = name;
			_size = size;
			_maps = maps;
		}

		void Grow(int count)
		{
			if (_textures.Length < count)
			{
				Array.Resize(ref _textures, count);
				Array.Resize(ref _owned, count);
			}
			if (_widths.Length < count)
			{
				Array.Resize(ref _widths, count);
				Array.Resize(ref _heights, count);
			}
		}

		void Put(int index, Texture2D texture, bool owned, int width, int height)
		{
			_textures[index] = texture;
			_owned[index] = owned;
			_widths[index] = width;
			_heights[index] = height;
		}

		// An owned texture is destroyed (it then compares equal to null), a shared one let go.
		void Unload(int index)
		{
			if (_owned[index])
			{
				UnityEngine.Object.DestroyImmediate(_textures[index]);
			}
			else if (_textures[index] != _nullTexture)
			{
				_textures[index] = null;
			}
			_owned[index] = false;
		}

		// Puts the texture in the first free slot (holding _nullTexture), else after the last; gives its index.
		public int AllocTexture(Texture2D texture, bool owned, int width, int height)
		{
			int index = Array.IndexOf(_textures, _nullTexture);
			if (index < 0)
			{
				index = _textures.Length;
				Grow(index + 1);
			}
			Put(index, texture, owned, width, height);
			return index;
		}

		// Inserts the texture before the index; gives the new count of textures.
		public int InsertTexture(int index, Texture2D texture, bool owned, int width, int height)
		{
			int count = _textures.Length + 1;
			Grow(count);
			for (int i = count - 1; i > index; i--)
			{
				Put(i, _textures[i - 1], _owned[i - 1], (int)_widths[i - 1], (int)_heights[i - 1]);
			}
			Put(index, texture, owned, width, height);
			return count;
		}

		public void FreeTexture(int index)
		{
			Unload(index);
			_textures[index] = _nullTexture;
		}

		internal void RemoveTexture(int index)
		{
			Unload(index);
			var textures = new List<Texture2D>(_textures);
			var owned = new List<bool>(_owned);
			var widths = new List<float>(_widths);
			var heights = new List<float>(_heights);
			textures.RemoveAt(index);
			owned.RemoveAt(index);
			widths.RemoveAt(index);
			heights.RemoveAt(index);
			_textures = textures.ToArray();
			_owned = owned.ToArray();
			_widths = widths.ToArray();
			_heights = heights.ToArray();
		}

		internal void UnloadTextures()
		{
			for (int i = 0; i < _textures.Length; i++)
			{
				Unload(i);
			}
		}

		public bool IsLoaded(int index)
		{
			return index < _textures.Length && _textures[index] != null && _textures[index] != _nullTexture;
		}

		// Loads the texture from Resources (folder + name + suffix); missing art gets a blank texture of the atlas's size.
		public void LoadTexture(int index, string folder, string suffix)
		{
			Texture2D texture = Resources.Load<Texture2D>(folder + _name + suffix);
			bool owned = texture == null;
			if (owned)
			{
				texture = new Texture2D(Mathf.Max((int)_size.x, 1), Mathf.Max((int)_size.y, 1));
				texture.name = _name + suffix;
			}
			Grow(index + 1);
			Put(index, texture, owned, texture.width, texture.height);
		}

		// The texture's pixels (RGBA, rows bottom-up) pinned for drawing into, until SetPixels or UnlockPixels.
		public IntPtr LockPixels(int index)
		{
			GCHandle handle = GCHandle.Alloc(_textures[index].GetPixels32(), GCHandleType.Pinned);
			_locks[index] = handle;
			return handle.AddrOfPinnedObject();
		}

		public void SetPixels(int index, bool mipmaps)
		{
			GCHandle handle;
			if (!_locks.TryGetValue(index, out handle))
			{
				return;
			}
			_locks.Remove(index);
			_textures[index].SetPixels32((Color32[])handle.Target);
			_textures[index].Apply(mipmaps, false);
			handle.Free();
		}

		public void UnlockPixels(int index)
		{
			SetPixels(index, false);
		}
	}

	public static string ResourcesPath = "PatchResources";
	public static PatchWorker singleton;

	public PatchResources _resources;
	public SystemLanguage _language;
	public List<Atlas> _atlases = new List<Atlas>();
	public List<PatchFont> _fonts;
	public List<string> _strings = new List<string>();

	// Creates the worker once from the PatchResources prefab; a later call after ULocale's language changed localises it again.
	public static void Instantiate()
	{
		if (singleton == null)
		{
			GameObject prefab = (GameObject)Resources.Load(ResourcesPath, typeof(GameObject));
			if (prefab == null)
			{
				Debug.LogError("PatchWorker: no PatchResources at Resources/" + ResourcesPath);
				return;
			}
			singleton = new PatchWorker();
			singleton._resources = prefab.GetComponent<PatchResources>();
			singleton._fonts = singleton._resources._fonts;
			singleton.Localize();
		}
		else if (singleton._language != ULocale.currentLanguage)
		{
			singleton.Localize();
		}
		PatchBehaviour._worker = singleton;
	}

	void Localize()
	{
		_language = ULocale.currentLanguage;
		for (int i = 0; i < _resources._atlases.Count; i++)
		{
			Atlas atlas = _resources.LocalizedAtlas(i, _language) ?? _resources._atlases[i];
			if (i >= _atlases.Count)
			{
				_atlases.Add(atlas);
			}
			else if (_atlases[i] != atlas)
			{
				RemoveAtlas(_atlases[i]);
				_atlases[i] = atlas;
			}
		}
		_strings.Clear();
		for (int i = 0; i < _resources._strings.Count; i++)
		{
			string localized = _resources.LocalizedString(i, _language);
			_strings.Add(localized.Length > 0 ? localized : _resources._strings[i]);
		}
	}

	// The string under the key in the current language; the key itself when there is none.
	public string StringForKey(string key)
	{
		int index = _resources._stringKeys.IndexOf(key);
		return index >= 0 && index < _strings.Count ? _strings[index] : key;
	}

	public PatchFont LoadFont(int index)
	{
		PatchFont font = _fonts[index];
		font.Load(index);
		if (font._family == PatchFont.Family.Slave)
		{
			int master = font.FindMaster(_fonts);
			font._master = master >= 0 ? LoadFont(master) : null;
		}
		return font;
	}

	// Index of the font of that height, outline, weight and face; one is added when there is none.
	public int FindFont(float height, float outline, bool bold, string face)
	{
		for (int i = 0; i < _fonts.Count; i++)
		{
			PatchFont font = _fonts[i];
			if (font._height == height && font._outline == outline && font._bold == bold && font._faceName == face)
			{
				return i;
			}
		}
		_fonts.Add(new PatchFont(height, outline, bold, face));
		return _fonts.Count - 1;
	}

	public Atlas LoadAtlas(int index)
	{
		Atlas atlas = _atlases[index];
		for (int i = 0; i < Mathf.Max(atlas._widths.Length, 1); i++)
		{
			if (!atlas._dynamic && !atlas.IsLoaded(i))
			{
				atlas.LoadTexture(i, string.Empty, i > 0 ? "_" + i : string.Empty);
			}
		}
		return atlas;
	}

	// Adds a blank texture of the size to the atlas (in its first free slot) and the atlas to the worker's.
	public void AddAtlas(Atlas atlas, int width, int height, TextureFlags flags)
	{
		Texture2D texture = new Texture2D(width, height);
		texture.name = atlas._name;
		atlas._size = new Vector2(width, height);
		atlas._format = (int)flags;
		atlas.AllocTexture(texture, true, width, height);
		if (!_atlases.Contains(atlas))
		{
			_atlases.Add(atlas);
		}
	}

	// Unloads the atlas's textures (LoadAtlas loads them again); an atlas added by AddAtlas leaves the worker's.
	public void RemoveAtlas(Atlas atlas)
	{
		atlas.UnloadTextures();
		if (_atlases.IndexOf(atlas) >= _resources._atlases.Count)
		{
			_atlases.Remove(atlas);
		}
	}

	public void RemoveAtlas(Atlas atlas, int texture)
	{
		atlas.RemoveTexture(texture);
	}

	public Material InstantiateMaterial(Shader shader, string name)
	{
		Material material = new Material(shader);
		material.name = name;
		return material;
	}

	public Mesh InstantiateMesh(string name)
	{
		Mesh mesh = new Mesh();
		mesh.name = name;
		return mesh;
	}
}
