// Stand-in for Unity's Instantiate, arrays of object references: the copy gets its own array, whose references
// to objects inside the copied hierarchy point at the copies (a PatchUI's handler targets, for one).
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		static Object[] RemapArray(Object[] array, Dictionary<Object, Object> map)
		{
			var copy = (Object[])array.Clone();
			for(var i = 0; i < copy.Length; ++i) {
				Object mapped;
				if((object)copy[i] != null && map.TryGetValue(copy[i], out mapped)) {
					copy[i] = mapped;
				}
			}
			return copy;
		}
	}
}
