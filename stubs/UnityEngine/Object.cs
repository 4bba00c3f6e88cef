// Stand-in for UnityEngine.Object: names, destruction (a destroyed object compares equal to null) and Instantiate.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		static int _nextId;
		int _id = ++_nextId;
		internal bool _destroyed;

		public virtual string name { get; set; }

		public int GetInstanceID() { return _id; }

		public override int GetHashCode() { return _id; }
		public override bool Equals(object other) { return (object)this == other || (other == null && _destroyed); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a._destroyed;
			bool bNull = (object)b == null || b._destroyed;
			if(aNull || bNull) {
				return aNull && bNull;
			}
			return (object)a == (object)b;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		/// <summary>
		/// Destroys at once here, whereas Unity waits until the end of the current frame.
		/// </summary>
		public static void Destroy(Object o)
		{
			DestroyImmediate(o);
		}

		public static void DestroyImmediate(Object o)
		{
			if(o == null) {
				return;
			}
			o.OnDestroyObject();
		}

		internal virtual void OnDestroyObject() { _destroyed = true; }

		/// <summary>Copies the object, named "<name>(Clone)"; a GameObject is copied with its components and children, and references inside the copied hierarchy point at the copies, as Unity does.</summary>
		public static Object Instantiate(Object original)
		{
			var map = new Dictionary<Object, Object>();
			// A null original throws a NullReferenceException here, not the ArgumentException that
			// Unity throws.
			Object copy = original.CloneInto(map);
			copy.name = original.name + "(Clone)";
			foreach(var pair in map) {
				pair.Value.RemapFields(pair.Key, map);
			}
			foreach(var pair in map) {
				pair.Value.AfterInstantiate();
			}
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		internal virtual Object CloneInto(Dictionary<Object, Object> map)
		{
			var copy = (Object)MemberwiseClone();
			copy._id = ++_nextId;
			map[this] = copy;
			return copy;
		}

		internal virtual void AfterInstantiate() { }

		void RemapFields(Object source, Dictionary<Object, Object> map)
		{
			for(var type = GetType(); type != typeof(Object); type = type.BaseType) {
				foreach(var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if(field.GetValue(this) is Object[]) {
						field.SetValue(this, RemapArray((Object[])field.GetValue(this), map));
						continue;
					}
					var value = field.GetValue(this) as Object;
					Object mapped;
					if((object)value != null && map.TryGetValue(value, out mapped)) {
						field.SetValue(this, mapped);
					}
				}
			}
		}
	}
}
