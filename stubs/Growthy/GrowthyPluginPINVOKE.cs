// Stand-in for Growthy.GrowthyPluginPINVOKE, the SWIG P/Invoke layer of the Growthy plugin's native part
// (its std::map<std::string, std::string> wrapper). Each map lives behind its handle as a key-ordered
// SortedDictionary (std::map order); C++ exceptions come back as SWIG's pending exceptions.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Growthy {

class GrowthyPluginPINVOKE {
	public class SWIGPendingException {
		[ThreadStatic]
		private static Exception pendingException;

		public static bool Pending {
			get { return pendingException != null; }
		}

		public static void Set(Exception e) {
			if (pendingException != null)
				throw new ApplicationException("FATAL: An earlier pending exception from unmanaged code was missed and thus not thrown (" + pendingException.ToString() + ")", e);
			pendingException = e;
		}

		public static Exception Retrieve() {
			Exception e = pendingException;
			pendingException = null;
			return e;
		}
	}

	/// <summary>
	/// Here a handle is a GCHandle to a managed dictionary, not a pointer into native memory, so
	/// only handles made by New in this class can be read.
	/// </summary>
	static SortedDictionary<string, string> Map(HandleRef jarg1) {
		return (SortedDictionary<string, string>)GCHandle.FromIntPtr(jarg1.Handle).Target;
	}

	static IntPtr New(object target) {
		return GCHandle.ToIntPtr(GCHandle.Alloc(target));
	}

	public static IntPtr CSharp_Growthy_new_StringStringMap__SWIG_0() {
		return New(new SortedDictionary<string, string>(StringComparer.Ordinal));
	}

	public static IntPtr CSharp_Growthy_new_StringStringMap__SWIG_1(HandleRef jarg1) {
		if (jarg1.Handle == IntPtr.Zero) {
			SWIGPendingException.Set(new ArgumentNullException("std::map< std::string,std::string > const & type is null"));
			return IntPtr.Zero;
		}
		return New(new SortedDictionary<string, string>(Map(jarg1), StringComparer.Ordinal));
	}

	public static void CSharp_Growthy_delete_StringStringMap(HandleRef jarg1) {
		// Freeing releases only the GCHandle and leaves the map to the garbage collector, where
		// the native delete destroys the C++ map at once.
		GCHandle.FromIntPtr(jarg1.Handle).Free();
	}

	public static uint CSharp_Growthy_StringStringMap_size(HandleRef jarg1) {
		return (uint)Map(jarg1).Count;
	}

	public static bool CSharp_Growthy_StringStringMap_empty(HandleRef jarg1) {
		return Map(jarg1).Count == 0;
	}

	public static void CSharp_Growthy_StringStringMap_Clear(HandleRef jarg1) {
		Map(jarg1).Clear();
	}

	public static string CSharp_Growthy_StringStringMap_getitem(HandleRef jarg1, string jarg2) {
		string ret;
		if (!Map(jarg1).TryGetValue(jarg2, out ret))
			SWIGPendingException.Set(new ArgumentOutOfRangeException(null, "key not found"));
		return ret;
	}

	public static void CSharp_Growthy_StringStringMap_setitem(HandleRef jarg1, string jarg2, string jarg3) {
		Map(jarg1)[jarg2] = jarg3;
	}

	public static bool CSharp_Growthy_StringStringMap_ContainsKey(HandleRef jarg1, string jarg2) {
		return Map(jarg1).ContainsKey(jarg2);
	}

	public static void CSharp_Growthy_StringStringMap_Add(HandleRef jarg1, string jarg2, string jarg3) {
		if (!Map(jarg1).TryAdd(jarg2, jarg3))
			SWIGPendingException.Set(new ArgumentOutOfRangeException(null, "key already exists"));
	}

	public static bool CSharp_Growthy_StringStringMap_Remove(HandleRef jarg1, string jarg2) {
		return Map(jarg1).Remove(jarg2);
	}

	public static IntPtr CSharp_Growthy_StringStringMap_create_iterator_begin(HandleRef jarg1) {
		return New(Map(jarg1).Keys.GetEnumerator());
	}

	public static string CSharp_Growthy_StringStringMap_get_next_key(HandleRef jarg1, IntPtr jarg2) {
		var iter = (IEnumerator<string>)GCHandle.FromIntPtr(jarg2).Target;
		iter.MoveNext();
		return iter.Current;
	}

	public static void CSharp_Growthy_StringStringMap_destroy_iterator(HandleRef jarg1, IntPtr jarg2) {
		GCHandle handle = GCHandle.FromIntPtr(jarg2);
		((IDisposable)handle.Target).Dispose();
		handle.Free();
	}
}

}
