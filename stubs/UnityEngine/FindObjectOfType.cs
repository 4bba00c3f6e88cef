// Stand-in for UnityEngine.Object.FindObjectOfType and DontDestroyOnLoad.
using System;

namespace UnityEngine
{
	public partial class Object
	{
		/// <summary>The first live component of this type on an active object.</summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach(var gameObject in PlayerLoop._objects) {
				if(gameObject.activeInHierarchy) {
					var found = gameObject.GetComponent(type);
					if(found != null) {
						return found;
					}
				}
			}
			return null;
		}

		/// <summary>The stand-in loads no scenes (the host builds one), so there is nothing to keep an object through.</summary>
		public static void DontDestroyOnLoad(Object target) { }
	}
}
