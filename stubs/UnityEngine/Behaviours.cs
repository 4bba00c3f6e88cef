// Stand-in for members of UnityEngine.Object, GameObject and MonoBehaviour the Patch UI scripts call: layers, GetComponents,
// DestroyImmediate of assets, MonoBehaviour.Invoke (a call after game time passes, as a coroutine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		public static void DestroyImmediate(Object o, bool allowDestroyingAssets) { DestroyImmediate(o); }
	}

	public sealed partial class GameObject
	{
		public int layer { get; set; }

		public T[] GetComponents<T>() where T : class
		{
			var found = new List<T>();
			foreach(var component in _components) {
				var c = component as T;
				if(c != null && !component._destroyed) found.Add(c);
			}
			return found.ToArray();
		}
	}

	public partial class MonoBehaviour
	{
		public void Invoke(string methodName, float time) { StartCoroutine(InvokeAfter(methodName, time)); }

		IEnumerator InvokeAfter(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			method.Invoke(this, null);
		}
	}
}
