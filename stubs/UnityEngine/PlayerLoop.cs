// Stand-in for Unity's script runner, the host's part: Awake/OnEnable when a component comes alive,
// Start once, Update, LateUpdate and OnGUI each frame, OnDisable/OnDestroy on deactivation and destruction.
// The script methods are private, so they are found by reflection as Unity does. The host calls Frame().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static List<GameObject> _objects = new List<GameObject>();
		static List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static IEnumerable<GameObject> Roots() { return _objects.Where(o => o.transform.parent == null).ToArray(); }

		/// <summary>Runs one frame: time advances, then Start (once), Update, LateUpdate and OnGUI of every live script.</summary>
		public static void Frame(float deltaTime = 1f / 60f)
		{
			Time.Advance(deltaTime);
			var live = _behaviours.ToArray();
			foreach(var b in live) {
				if(Runs(b) && !b._started) {
					b._started = true;
					Invoke(b, "Start");
				}
			}
			foreach(var name in new[] { "Update", "Coroutines", "LateUpdate", "OnGUI" }) {
				foreach(var b in live) {
					if(Runs(b) && b._started) {
						if(name == "Coroutines") {
							b.StepCoroutines();
						} else {
							Invoke(b, name);
						}
					}
				}
			}
		}

		/// <summary>Runs frames until the condition holds or the count runs out; says whether it held.</summary>
		public static bool FramesUntil(Func<bool> condition, int frames = 600, int sleepMs = 5)
		{
			for(var i = 0; i < frames; ++i) {
				if(condition()) {
					return true;
				}
				Frame();
				System.Threading.Thread.Sleep(sleepMs);
			}
			return condition();
		}

		/// <summary>Destroys every object: a new scene.</summary>
		public static void Clear()
		{
			foreach(var root in Roots()) {
				Object.DestroyImmediate(root);
			}
		}

		static bool Runs(MonoBehaviour b)
		{
			return !b._destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		internal static void Attach(Component component)
		{
			var b = component as MonoBehaviour;
			if(b == null) {
				return;
			}
			_behaviours.Add(b);
			if(b.gameObject.activeInHierarchy) {
				Wake(b);
			}
		}

		static void Wake(MonoBehaviour b)
		{
			if(!b._awoken) {
				b._awoken = true;
				Invoke(b, "Awake");
			}
			if(!b._destroyed && b.enabled && !b._onEnabled && b.gameObject.activeInHierarchy) {
				b._onEnabled = true;
				Invoke(b, "OnEnable");
			}
		}

		static void Sleep(MonoBehaviour b)
		{
			if(b._onEnabled) {
				b._onEnabled = false;
				Invoke(b, "OnDisable");
			}
		}

		internal static void Detach(Component component)
		{
			var b = component as MonoBehaviour;
			if(b == null || !_behaviours.Remove(b)) {
				return;
			}
			Sleep(b);
			if(b._awoken) {
				Invoke(b, "OnDestroy");
			}
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			var b = behaviour as MonoBehaviour;
			if(b == null || !b.gameObject.activeInHierarchy || !_behaviours.Contains(b)) {
				return;
			}
			if(b.enabled) {
				Wake(b);
			} else {
				Sleep(b);
			}
		}

		internal static void ActiveChanged(GameObject gameObject, bool active)
		{
			foreach(var component in gameObject._components.ToArray()) {
				var b = component as MonoBehaviour;
				if(b != null && _behaviours.Contains(b)) {
					if(active) {
						Wake(b);
					} else {
						Sleep(b);
					}
				}
			}
			foreach(var child in gameObject.transform._children.ToArray()) {
				if(child.gameObject.activeSelf) {
					ActiveChanged(child.gameObject, active);
				}
			}
		}

		/// <summary>Calls a script method by name, as Unity does; an exception thrown out of it is logged, not passed on.</summary>
		internal static void Invoke(MonoBehaviour b, string name)
		{
			var method = Find(b.GetType(), name);
			if(method == null) {
				return;
			}
			try {
				// called as a delegate, so that an exception's stack trace holds the script's frames only, the same at every call
				((Action)method.CreateDelegate(typeof(Action), b))();
			} catch(Exception e) {
				Debug.LogException(e);
			}
		}

		static MethodInfo Find(Type type, string name)
		{
			Dictionary<string, MethodInfo> methods;
			if(!_methods.TryGetValue(type, out methods)) {
				_methods[type] = methods = new Dictionary<string, MethodInfo>();
			}
			MethodInfo method;
			if(!methods.TryGetValue(name, out method)) {
				for(var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[name] = method;
			}
			return method;
		}
	}
}
