// Stand-in for UnityEngine.Resources: the host registers what a project's Resources folder would hold (Add), scripts Load it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Resources
	{
		static Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		/// <summary>Host side: makes an asset loadable under its Resources path. A GameObject becomes a prefab,
		/// out of the scene: its scripts wake only in the copies that Instantiate makes, so add them after this call.</summary>
		public static void Add(string path, Object asset)
		{
			var prefab = asset as GameObject;
			if(prefab != null) {
				prefab._asset = true;
				PlayerLoop._objects.Remove(prefab);
			}
			_assets[path] = asset;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			Object asset;
			return _assets.TryGetValue(path, out asset) && type.IsInstanceOfType(asset) ? asset : null;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
	}
}
