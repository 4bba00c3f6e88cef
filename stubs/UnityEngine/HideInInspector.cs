// Stand-in for UnityEngine.HideInInspector: marks a serialized field the editor does not show; the stand-in has no editor.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
