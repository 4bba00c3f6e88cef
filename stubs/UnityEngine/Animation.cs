// Stand-in for Unity's legacy Animation: clips of float curves (Hermite keyframes) on a field of a component of the same object,
// sampled each frame against game time and wrapped as the wrap mode says.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public float Evaluate(float time)
		{
			if(keys.Length == 0) return 0f;
			if(time <= keys[0].time) return keys[0].value;
			for(int i = 1; i < keys.Length; ++i) {
				Keyframe k0 = keys[i - 1], k1 = keys[i];
				if(time <= k1.time) {
					float dt = k1.time - k0.time, s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
					return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
				}
			}
			return keys[keys.Length - 1].value;
		}

		public float length { get { return keys.Length == 0 ? 0f : keys[keys.Length - 1].time; } }
	}

	public class AnimationClip : Object
	{
		internal List<KeyValuePair<FieldInfo, AnimationCurve>> _curves = new List<KeyValuePair<FieldInfo, AnimationCurve>>();

		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			var field = type.GetField(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(field == null || field.FieldType != typeof(float)) {
				throw new ArgumentException(type.Name + " has no float field " + propertyName);
			}
			_curves.Add(new KeyValuePair<FieldInfo, AnimationCurve>(field, curve));
		}

		public float length {
			get {
				float length = 0f;
				foreach(var curve in _curves) length = Mathf.Max(length, curve.Value.length);
				return length;
			}
		}
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public WrapMode wrapMode;
		internal float _start;
		internal bool _playing;
	}

	public class Animation : MonoBehaviour, IEnumerable
	{
		List<AnimationState> _states = new List<AnimationState>();

		public WrapMode wrapMode { get; set; }

		public IEnumerator GetEnumerator() { return _states.GetEnumerator(); }

		public bool isPlaying { get { return _states.Exists(s => s._playing); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			_states.RemoveAll(s => s.name == newName);
			_states.Add(new AnimationState { name = newName, clip = clip, wrapMode = wrapMode });
		}

		/// <summary>Plays the clip from its start and stops the others; the first sample is taken at once.</summary>
		public bool Play(string animation)
		{
			var state = _states.Find(s => s.name == animation);
			if(state == null) {
				return false;
			}
			foreach(var s in _states) s._playing = false;
			state._playing = true;
			state._start = Time.time;
			state.wrapMode = wrapMode;
			Sample(state);
			return true;
		}

		public void Stop(string name)
		{
			var state = _states.Find(s => s.name == name);
			if(state != null) state._playing = false;
		}

		void Update()
		{
			foreach(var state in _states) {
				if(state._playing) Sample(state);
			}
		}

		void Sample(AnimationState state)
		{
			float length = state.clip.length, time = Time.time - state._start;
			if(length <= 0f || time >= length) {
				switch(state.wrapMode) {
				case WrapMode.Loop: time = length > 0f ? time % length : 0f; break;
				case WrapMode.PingPong: time = length > 0f ? (time % (2f * length) > length ? 2f * length - time % (2f * length) : time % (2f * length)) : 0f; break;
				case WrapMode.ClampForever: time = length; break;
				default: time = length; state._playing = false; break;
				}
			}
			foreach(var curve in state.clip._curves) {
				var target = GetComponent(curve.Key.DeclaringType);
				if(target != null) curve.Key.SetValue(target, curve.Value.Evaluate(time));
			}
		}
	}

	public partial class Component
	{
		public Animation animation { get { return GetComponent<Animation>(); } }
	}
}
