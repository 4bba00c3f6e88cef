// Stand-in for UnityEngine.GameObject: components, hierarchy through Transform, active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal List<Component> _components = new List<Component>();
		bool _activeSelf = true;
		internal bool _asset;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			PlayerLoop._objects.Add(this);
			AddComponent(typeof(Transform));
			foreach(var type in components) {
				AddComponent(type);
			}
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)_components[0]; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy {
			get {
				var parent = transform.parent;
				return _activeSelf && !_destroyed && !_asset && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if(value == _activeSelf) {
				return;
			}
			bool was = activeInHierarchy;
			_activeSelf = value;
			if(was != activeInHierarchy) {
				PlayerLoop.ActiveChanged(this, !was);
			}
		}

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			component._gameObject = this;
			component.name = name;
			_components.Add(component);
			PlayerLoop.Attach(component);
			return component;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach(var component in _components) {
				if(type.IsInstanceOfType(component) && !component._destroyed) {
					return component;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

		public T GetComponentInChildren<T>() where T : class
		{
			// Unlike Unity's GetComponentInChildren, which skips components on inactive objects
			// unless asked to include them, this searches inactive objects too.
			var found = GetComponent<T>();
			if(found != null) {
				return found;
			}
			foreach(var child in transform._children) {
				found = child.gameObject.GetComponentInChildren<T>();
				if(found != null) {
					return found;
				}
			}
			return null;
		}

		/// <summary>Finds an active root object by name, or by a path "/Root/Child" through its children.</summary>
		public static GameObject Find(string path)
		{
			var parts = path.TrimStart('/').Split('/');
			foreach(var root in PlayerLoop.Roots()) {
				// Only root objects are matched by the first name, whereas Unity's GameObject.Find
				// with a plain name finds an active object anywhere in the hierarchy; objects
				// along a path aren't checked for being active here.
				if(root.name == parts[0] && root.activeInHierarchy) {
					var found = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
					return found == null ? null : found.gameObject;
				}
			}
			return null;
		}

		internal override void OnDestroyObject()
		{
			foreach(var child in transform._children.ToArray()) {
				child.gameObject.OnDestroyObject();
			}
			for(var i = _components.Count - 1; i >= 0; --i) {
				_components[i].OnDestroyObject();
			}
			if(transform.parent != null) {
				transform.parent._children.Remove(transform);
			}
			PlayerLoop._objects.Remove(this);
			base.OnDestroyObject();
		}

		internal override Object CloneInto(Dictionary<Object, Object> map)
		{
			var copy = (GameObject)base.CloneInto(map);
			copy._asset = false;
			copy._components = new List<Component>();
			foreach(var component in _components) {
				copy._components.Add((Component)component.CloneInto(map));
			}
			copy.transform._parent = null;
			foreach(var child in transform._children) {
				var childCopy = (GameObject)child.gameObject.CloneInto(map);
				childCopy.transform._parent = copy.transform;
				copy.transform._children.Add(childCopy.transform);
			}
			PlayerLoop._objects.Add(copy);
			return copy;
		}
	}
}
