// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and Transform's hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject == null ? base.name : _gameObject.name; } set { if(_gameObject == null) base.name = value; else _gameObject.name = value; } }

		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : class { return _gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : class { return _gameObject.GetComponentInChildren<T>(); }

		internal override void OnDestroyObject()
		{
			PlayerLoop.Detach(this);
			if(_gameObject != null && !(this is Transform)) {
				_gameObject._components.Remove(this);
			}
			base.OnDestroyObject();
		}

		internal override void AfterInstantiate() { PlayerLoop.Attach(this); }
	}

	public partial class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled {
			get { return _enabled; }
			set {
				if(value != _enabled) {
					_enabled = value;
					PlayerLoop.EnabledChanged(this);
				}
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && _gameObject.activeInHierarchy; } }
	}

	public partial class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started, _onEnabled;

		public static void print(object message) { Debug.Log(message); }
	}

	public partial class Transform : Component, IEnumerable<Transform>
	{
		internal Transform _parent;
		internal List<Transform> _children = new List<Transform>();

		public Transform parent {
			get { return _parent; }
			set { SetParent(value); }
		}

		/// <summary>
		/// Only relinks the hierarchy: Unity's SetParent(parent) keeps the world position by
		/// changing the local one, but here nothing else about the transform changes.
		/// </summary>
		public void SetParent(Transform value)
		{
			if(_parent != null) {
				_parent._children.Remove(this);
			}
			_parent = value;
			if(value != null) {
				value._children.Add(this);
			}
		}

		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		public Transform root { get { return _parent == null ? this : _parent.root; } }

		public Transform Find(string path)
		{
			var current = this;
			foreach(var part in path.Split('/')) {
				current = current._children.Find(c => c.name == part);
				if(current == null) {
					return null;
				}
			}
			return current;
		}

		public IEnumerator<Transform> GetEnumerator() { return _children.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

		internal override Object CloneInto(Dictionary<Object, Object> map)
		{
			var copy = (Transform)base.CloneInto(map);
			copy._children = new List<Transform>();
			return copy;
		}
	}
}
