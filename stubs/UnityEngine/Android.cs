// Stand-in for UnityEngine.AndroidJNI and AndroidJavaClass, called only from [Conditional] logging bodies:
// off Android there is no Java side; android.util.Log's calls go to the Unity log instead.
using System;

namespace UnityEngine
{
	public static class AndroidJNI
	{
		public static int PushLocalFrame(int capacity) { return 0; }
		public static IntPtr PopLocalFrame(IntPtr ptr) { return ptr; }
	}

	public class AndroidJavaClass
	{
		string _className;

		public AndroidJavaClass(string className) { _className = className; }

		public T CallStatic<T>(string methodName, params object[] args)
		{
			if(_className != "android.util.Log") {
				throw new NotSupportedException(_className + "." + methodName + ": no Java classes off Android");
			}
			Debug.Log(string.Join(": ", Array.ConvertAll(args, a => a.ToString())));
			return default(T);
		}
	}
}
