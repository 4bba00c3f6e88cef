/*
 * Drives named, keyframed transitions for the PatchUI on the same object and feeds their results
 * to the things that draw it. Each transition id's position in _ids is its index into _transitions
 * (its Timelines) and into _transited (one Params per affected target). The Begin overloads build
 * or reuse timelines and then start _ratio, either through an Animation clip curve or from elapsed
 * time. Each UpdateTransition call picks every timeline's key segment and attaches a Params to its
 * target through TargetTransited. It then interpolates the values into that Params and recurses
 * into nested Transition timelines. _transited is rebuilt in OnEnable, and Awake regroups the
 * serialized _timelines.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This class contain A transition is time line data and Time line controller.
/// </summary>
[AddComponentMenu("Patch/Transition")]
[RequireComponent(typeof(PatchUI))]
[ExecuteInEditMode]
public class PatchTransition : MonoBehaviour
{
	/// <summary>
	/// OnEnable fills this from the required PatchUI and sets the back-reference _ui._transition.
	/// OnDisable clears both.
	/// </summary>
	[NonSerialized]
	public PatchUI _ui = null;

	/// <summary>
	/// Holds one dictionary per transition index, kept as long as _ids by ResetTransited, Add and
	/// Remove. Each key is a packed Timeline.Target, and each value is the Params object currently
	/// assigned to that target.
	/// </summary>
	public Dictionary<ulong, Params>[] _transited = null;

	/// <summary>
	/// Set by BeginInit. When true, UpdateTransition computes _ratio from elapsed time instead of
	/// relying on a clip, and the changed getter reports true on every read.
	/// </summary>
	[HideInInspector]
	public bool _noAnimation;

	/// <summary>
	/// Updating time ratio.
	/// </summary>
	[HideInInspector]
	public float _ratio; 

	/// <summary>
	/// Duration time
	/// </summary>
	[HideInInspector]
	public float _timeScale; 

	/// <summary>
	/// A value of -1 means no update has been observed yet, which makes the next changed and Begun
	/// report a change.
	/// </summary>
	[NonSerialized]
	public float _lastRatio;

	/// <summary>
	/// Marks the start time of the current period. UpdateTransition advances it by whole periods.
	/// </summary>
	[NonSerialized]
	public float _lastTime;

	/// <summary>
	/// Counts the full periods elapsed since BeginInit. Nested Transition timelines use it to place
	/// their windows beyond the first period.
	/// </summary>
	[NonSerialized]
	public int _timeCount;
	
	/// <summary>
	/// Cached by the changed getter and read by Begun and Ended.
	/// </summary>
	[NonSerialized]
	public bool _changed;
	
	/// <summary>
	/// A flat, serialized list of timelines from every transition. Each timeline's _index names its
	/// transition, and Awake regroups them by that index.
	/// </summary>
	[HideInInspector]
	public List<Timeline> _timelines = new List<Timeline>();

	[HideInInspector]
	public List<string> _ids = new List<string>();

	/// <summary>
	/// Holds the current transition index, or -1 when none is selected.
	/// </summary>
	[HideInInspector]
	public int _transition = -1;

	/// <summary>
	/// Maps each transition index to its timelines. The keys are expected to run from 0 to
	/// _ids.Count-1, because ClearAll indexes this by count.
	/// </summary>
	public Dictionary<int, List<Timeline>> _transitions = new Dictionary<int, List<Timeline>>(); // For Transition Action

#region Structures
	/// <summary>
	/// Four floats that are read as a vector, a color or sprite ids, plus the tween used for the
	/// segment that starts at this key.
	/// </summary>
	[Serializable]
	public class Value
	{
		/// <summary>
		/// vector.x or color.r
		/// </summary>
		public float x; 

		/// <summary>
		/// vector.y or color.g
		/// </summary>
		public float y; 

		/// <summary>
		/// vector.z or color.b
		/// </summary>
		public float z; 

		/// <summary>
		/// vector.w or color.a
		/// </summary>
		public float w; 

		/// <summary>
		/// Calculate method specifier
		/// </summary>
		public Tween _tween;
		
		public enum Tween
		{
			/// <summary>
			/// The ratio is cast to int, so t stays 0 until the ratio reaches 1 and the value jumps
			/// to the next key.
			/// </summary>
			NoTween = -1,
			Linear,
			Sin,
			Exp,
			Log
		}
		
		public Value(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public Value(Vector4 vector) { x = vector.x; y=vector.y; z=vector.z; w=vector.w; }
		public Value(Vector3 vector) { x = vector.x; y = vector.y; z = vector.z; w = 0; }
		public Value(Color color) { x = color.r; y = color.g; z = color.b; w = color.a; }

		/// <summary>
		/// x as atlas ID
		/// </summary>
		public int atlas
		{
			// The cast truncates toward zero, so 2.9 reads as 2.
			get { return (int)x; }
			set { x = value; }
		}

		/// <summary>
		/// y as texture ID
		/// </summary>
		public int texture
		{
			get { return (int)y; }
			set { y = value; }
		}

		/// <summary>
		/// z as texture map ID
		/// </summary>
		public int map
		{
			get { return (int)z; }
			set { z = value; }
		}

		public void Set(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
		/// <summary>
		/// Every field is a value type, so the shallow copy is fully independent.
		/// </summary>
		public Value Clone()
		{
			return (Value)MemberwiseClone();
		}

		/// <summary>
		/// The new Value gets the default tween of 0, which is Linear.
		/// </summary>
		public static implicit operator Value(Vector4 vector)
		{
			return new Value(vector);
		}
		public static explicit operator Vector4(Value value)
		{
			return new Vector4(value.x, value.y, value.z, value.w);
		}

		public static implicit operator Value(Vector3 vector)
		{
			return new Value(vector);
		}
		/// <summary>
		/// The w component is dropped.
		/// </summary>
		public static explicit operator Vector3(Value value)
		{
			return new Vector3(value.x, value.y, value.z);
		}
		public static explicit operator Vector2(Value value)
		{
			return new Vector2(value.x, value.y);
		}

		public static implicit operator Value(Color color)
		{
			return new Value(color);
		}
		public static explicit operator Color(Value value)
		{
			return new Color(value.x, value.y, value.z, value.w);
		}
	}
	
	/// <summary>
	/// Always includes the OnlyOnClipping bit, so OR-ing it with other timelines' flags still
	/// compares equal to Always.
	/// </summary>
	[Flags]
	public enum CacheRebuild
	{
		Never = 0,
		OnlyOnClipping = 1 << 0,
		Always = 1 << 1 | OnlyOnClipping
	}

	/// <summary>
	/// One of timeline by suit for a transition key. All value data are with continuous time line.
	/// </summary>
	[Serializable]
	public class Timeline
	{
		public int _index;
		public UnityEngine.Object _object; // Affecting game object.
		/// <summary>
		/// For Type.Transition timelines, this holds the index of the nested transition instead of
		/// a group.
		/// </summary>
		public int _group = -1;			// Affecting block element group number
		public int _frame = -1;			// Affecting group frame number
		public Type _type;			    // Transition action type.

		/// <summary>
		/// The segment search expects ascending times. AddValue appends a new time at the end
		/// without sorting.
		/// </summary>
		public float[] _times;      // Target values's time-line
		public Value[] _values;

		/// <summary>
		/// Holds the indices of the keys before and after the current ratio, written by
		/// UpdateTransition. Awake makes sure the array has two entries.
		/// </summary>
		[NonSerialized]
		public int[] _segment = new int[2];

		SegmentTime _segmentTime = null;
		/// <summary>
		/// A lazily created indexer, so segmentTime[0] and [1] read or write the times at the two
		/// segment indices.
		/// </summary>
		public SegmentTime segmentTime { get { return _segmentTime ?? (_segmentTime = new SegmentTime(this)); } }

		public class SegmentTime
		{
			Timeline _timeline;

			public SegmentTime(Timeline timeline) { _timeline = timeline; }

			public float this[int index]
			{
				get{ return _timeline._times[_timeline._segment[index]]; }
				set{ _timeline._times[_timeline._segment[index]] = value; }
			}
		}
		
		SegmentValue _segmentValue = null;
		public SegmentValue segmentValue { get { return _segmentValue ?? (_segmentValue = new SegmentValue(this)); } }

		public class SegmentValue
		{
			Timeline _timeline;

			public SegmentValue(Timeline timeline) { _timeline = timeline; }

			public Value this[int index]
			{
				get{ return _timeline._values[_timeline._segment[index]]; }
				set{ _timeline._values[_timeline._segment[index]] = value; }
			}
		}

		public bool _reverse;		    // Reverse animation.

		public CacheRebuild _rebuild;

		public Timeline(int index) { _index = index; }

		public ulong Target(UnityEngine.Object defaultObj) { return Target ((_object ? _object : defaultObj).GetInstanceID(), _group, _frame); }
		/// <summary>
		/// Packs the instance id into bits 32 to 63, the group into bits 16 to 31 and the frame
		/// into bits 0 to 15. For example, id 5, group 2 and frame 3 give 0x0000000500020003. Group
		/// -1 and frame -1 fill the low 32 bits with ones.
		/// </summary>
		public static ulong Target(int id, int group, int frame) { return (ulong)id << 32 | ((ulong)group << 16) & 0xffff0000 | (ulong)frame & 0xffff ; }

		public float firstTime { get { return _times[0]; } }

		/// <summary>
		/// Returns the time of the first key whose w equals the argument, or -1 if no key matches.
		/// </summary>
		public float firstTimeWithValueW(float w)
		{
			for (int sz = 0; sz < _times.Length; sz++)
				if (_values [sz].w == w)
					return _times[sz];
			return -1;
		}
		
		public float lastTime { get { return _times[_times.Length - 1]; } }

		public Value firstValue { get { return _values[0]; } }

		public Value lastValue { get { return _values[_values.Length - 1]; } }

		public int size { get { return _values == null ? 0 : _values.Length ; } }

		public Timeline AddValue(float time, Vector4 value) { return AddValue(time, new Value(value)); }
		public Timeline AddValue(float time, Vector4 value, Value.Tween tween)
		{
			Value newValue = new Value(value);
			newValue._tween = tween;
			return AddValue(time, newValue);
		}
		/// <summary>
		/// Overwrites the key at an existing time, otherwise appends a new key. With times {0,1},
		/// AddValue(1,v) replaces index 1, while AddValue(0.5,v) gives {0,1,0.5}. Returns this so
		/// calls can be chained.
		/// </summary>
		public Timeline AddValue(float time, Value value)
		{
			int sz = 0;
			if (_values != null)
			{
				sz = Array.IndexOf (_times, time);
				if(sz < 0)
				{
					sz = _values.Length;
					Array.Resize(ref _times, sz+1);
					Array.Resize(ref _values, sz+1);
				}
			}
			else
			{
				Array.Resize(ref _times, sz+1);
				Array.Resize(ref _values, sz+1);
			}
			
			_times[sz] = time;
			_values[sz] = value;

			return this;
		}

		/// <summary>
		/// Divides every key time by the argument, mapping seconds onto the 0 to 1 ratio. For
		/// example, keys {0,2,4} scaled by 4 become {0,0.5,1}. A zero argument makes the keys
		/// infinite, or NaN for a key at 0.
		/// </summary>
		public void ScaleTime(float time)
		{
			if(_times != null)
				for(int sz=0 ; sz < _times.Length ; sz++ )
					_times[sz] /= time;
		}

		/// <summary>
		/// The time and value arrays are copied, but the Value objects inside them are shared with
		/// the source. Fresh segment state is needed because the cached views point back at their
		/// owner.
		/// </summary>
		public Timeline CloneWithTarget(UnityEngine.Object obj, int group, int frame)
		{
			Timeline timeline = (Timeline)this.MemberwiseClone();
			timeline._object = obj;
			timeline._group = group;
			timeline._frame = frame;
			timeline._times = (float[])_times.Clone();
			timeline._values = (Value[])_values.Clone();
			timeline._segment = new int[2];
			timeline._segmentTime = null;
			timeline._segmentValue = null;
			return timeline;
		}
	}
	
	/// <summary>
	/// Starts with an identity transform, white color, zero sprite and all unchanged flags true.
	/// _null is the single shared instance that detached targets receive.
	/// </summary>
	public class Params : Patch.Params
	{
		public Vector3 _sprite;
		public bool _unchangedSprite;

		/// <summary>
		/// Set by TargetTransited for group timelines. UpdateTransition uses it to decide whether
		/// to rebuild the block's cache.
		/// </summary>
		public PatchBlock _block;

		public Params()
		{
			_transform = Matrix4x4.identity;
			_unchangedTransform = true;

			_colors[0] = PatchFont._white32;
			_unchangedColor = true;

			_sprite = Vector3.zero;
			_unchangedSprite = true;
		}

		static public Params _null = new Params();

		/// <summary>
		/// Reads the translation column of _transform.
		/// </summary>
		public Vector3 position { get { return new Vector3(_transform.m03, _transform.m13, _transform.m23); } }
	}
	
	public enum Type
	{
		Move,
		Rotate,
		Scale,
		Color,
		Sprite,
		Matrix2x2, // Same as Rotate+Scale
		Transition,
		Custom
	}
	/// <summary>
	/// Holds the number of Type members, which is eight.
	/// </summary>
	public static int TypeMax = Enum.GetValues (typeof(Type)).Length;

#endregion

	/// <summary>
	/// Rebuilds the index-to-timelines map from the serialized flat list.
	/// </summary>
	public void Awake()
	{
		// Initialize
		_transitions.Clear();
		foreach (Timeline timeline in _timelines)
		{
			Array.Resize(ref timeline._segment, 2);
			
			List<Timeline> transit;
			if(!_transitions.TryGetValue(timeline._index, out transit))
			{
				transit = new List<Timeline>();
				transit.Add(timeline);
				_transitions[timeline._index] = transit;
			}
			else
				transit.Add(timeline);
		}
		// Gives every id an empty list even when it has no timelines, so lookups by _transition do
		// not throw.
		for(int tr=0; tr < _ids.Count; tr++)
			if(!_transitions.ContainsKey(tr))
				_transitions[tr] = new List<Timeline>();
	}

	private void OnEnable()
	{
		// Initialize
		if(_ui == null)
		{
			_ui = GetComponent<PatchUI>();

			if(_ui != null)
				_ui._transition = this;
		}

		// Sizes _transited to _ids before any update runs.
		ResetTransited();

		// A value of -1 makes the first update after enabling count as changed.
		_lastRatio = -1;
		if(_timeScale <= 0)
			_timeScale = 1;

		_lastTime = Time.time;
		_timeCount = 0;
	}

	private void OnDisable()
	{
		if(_ui != null)
		{
			_ui._transition = null;
			_ui = null;
		}

		// Detaches every target so nothing keeps a Params from this component.
		ClearAll();
	}

	public void ClearAll()
	{
		// Indexes by count, which relies on the keys being contiguous from 0. ResetTransited then
		// empties every dictionary.
		for(int tr=0; tr < _transitions.Count; tr++)
			foreach (Timeline timeline in _transitions[tr])
				TargetTransited(timeline, tr, true);

		ResetTransited();
	}
	
	public void Clear(int index)
	{
		if (index == _transition)
			Clear();
	}
	public void Clear(string id)
	{
		if(_ids.IndexOf(id) == _transition)
			Clear();
	}
	public void Clear()
	{
		if (_transition < 0)
			return;

		// End sets the ratio to 1. Clear then rewinds it to 0 and detaches the current
		// transition's targets.
		End();

		_ratio = 0;
		_lastRatio = 0;

		foreach (Timeline timeline in _transitions[_transition])
			TargetTransited(timeline, _transition, true);
	}

	/// <summary>
	/// Attaches a fresh Params to the timeline's target (clear false) or the shared _null (clear
	/// true), and records or removes it in _transited.
	/// </summary>
	private void TargetTransited(Timeline timeline, int transition, bool clear)
	{
		ulong targetID = timeline.Target(gameObject);
		
		Params param;

		// Goes on only when a clear finds the target registered, or an attach finds it missing.
		// This makes repeated per-frame attach calls no-ops.
		if(_transited[transition].TryGetValue(targetID, out param) != clear)
			return;

		param = clear ? Params._null : new Params();

		if (timeline._group < 0)
		{
			// When _object is not a GameObject, including null, the Params goes to the UI's
			// patcher and to every table and text block.
			GameObject target = timeline._object as GameObject;

			if(target != null)
			{
				PatchBehaviour patch = target.GetComponent<PatchBehaviour>();

				if(patch != null)
					patch._transited = param;
			}
			else if(_ui != null)
			{
				if(_ui._patcher != null)
					_ui._patcher._transited = param;

				if(_ui._tableView != null)
					foreach (var block in _ui._tableView._blocks)
						block._transited = param;

				if(_ui._textView != null)
					foreach (var block in _ui._textView._blocks)
						block._transited = param;
			}
		}
		else if(!(timeline._object is PatchTransition))
		{
			// Timeline(Group) if (target is PatchBlock)
			GameObject target = timeline._object as GameObject;
			if (target == null)
				target = gameObject;

			param._block = target.GetComponent<PatchBlock>();
			// An out-of-range group is skipped. Frame -1 targets the group's shared _frame,
			// otherwise that frame, if it exists.
			if(param._block != null && param._block._groups.Count > timeline._group)
			{
				var group = param._block._groups[timeline._group];
				if(timeline._frame < 0)
					group._frame._transited = param;
				else if(group._frames.Count > timeline._frame)
					group._frames[timeline._frame]._transited = param;
			}
		}

		if(!clear)
			_transited[transition][targetID] = param;
		else
			_transited[transition].Remove(targetID);
	}

	private void ResetTransited()
	{
		// Resizing keeps the existing dictionaries and clears them instead of reallocating them.
		Array.Resize(ref _transited, _ids.Count);
		
		for(var tr=0; tr < _transited.Length; tr++)
		{
			if(_transited[tr] == null)
				_transited[tr] = new Dictionary<ulong, Params>();
			else
				_transited[tr].Clear();
		}
	}

	/// <summary>
	/// Current play transition identifier.
	/// </summary>
	public string id
	{
		// Returns an empty string when there is no current transition. An unknown id given to the
		// setter gives -1.
		get { return _transition >= 0 ? _ids[_transition] : string.Empty ; }
		set { _transition = _ids.IndexOf(value); }
	}

	/// <summary>
	/// Current play transition time line.
	/// </summary>
	public List<Timeline> timelines { get { return _transitions[_transition]; } }


	/// <summary>
	/// Prepare new transition with time line data.
	/// </summary>
	public void Add(string id)
	{
		// The new transition takes the next index and becomes current. An id already in _ids is
		// added again, and lookups by id find the earlier entry.
		_transition = _ids.Count;
		_transitions[_transition] = new List<Timeline>();
		_ids.Add(id);
		
		Array.Resize(ref _transited, _ids.Count);
		_transited[_transited.Length-1] = new Dictionary<ulong, Params>();
	}

	public Timeline AddTimeline(Type type) { return AddTimeline(type, null, -1, -1); }
	public Timeline AddTimeline(Type type, UnityEngine.Object obj, int group, int frame)
	{
		// Returns the existing timeline with the same type, object, group and frame when there is
		// one. Otherwise it creates one with keys at 0 and 1.
		List<Timeline> transit = _transitions[_transition];

		Timeline timeline = transit.Find(t => { return t._type == type && t._object == obj && t._group == group && t._frame == frame ; });
		
		if(timeline != null)
			return timeline;

		timeline = new Timeline(_transition);
		timeline._type = type;
		timeline._object = obj;
		timeline._group = group;
		timeline._frame = frame;
		timeline._times = new[]{0f, 1f};
		// Scale and Color start at ones, so an untouched new timeline leaves scale 1 and white
		// color. Other types start at zeros.
		timeline._values = type == Type.Scale || type == Type.Color ? new Value[]{new Value(1, 1, 1, 1), new Value(1, 1, 1, 1)} : new Value[]{new Value(0, 0, 0, 0), new Value(0, 0, 0, 0)};

		transit.Add(timeline);
		_timelines.Add(timeline);

		return timeline;
	}
	
	/// <summary>
	/// Add timeline data.
	/// </summary>
	public void AddTimeline(Timeline timeline)
	{
		List<Timeline> transit = _transitions[_transition];

		// A timeline matching on type, object, group and frame is replaced in place, in both
		// lists.
		int index = transit.FindIndex( t => { return t._type == timeline._type && t._object == timeline._object && t._group == timeline._group && t._frame == timeline._frame ; });

		timeline._index = _transition;

		if(index < 0)
		{
			transit.Add(timeline);

			_timelines.Add(timeline);
		}
		else
		{
			Timeline replace = transit[index];

			transit[index] = timeline;

			_timelines.Remove(replace);
			_timelines.Add(timeline);
		}
		
		Debug.Log("AddTimeline,group="+timeline._group);
	}
	
	/// <summary>
	/// Remove current transition time line.
	/// </summary>
	public void Remove()
	{
		if(_transition >= 0)
		{
			Remove(_transition);
			_transition = -1;
		}
	}
	/// <summary>
	/// Detaches and deletes the transition, then shifts every higher index down by one. For
	/// example, with ids {a,b,c}, removing 0 moves b to 0 and c to 1, and the _index of their
	/// timelines follows. _transition itself is not changed here.
	/// </summary>
	public void Remove(int index)
	{
		List<Timeline> transit;

		if(!_transitions.TryGetValue(index, out transit))
			return;

		foreach (Timeline timeline in transit)
		{
			_timelines.Remove(timeline);
			
			TargetTransited(timeline, index, true);
		}

		_transitions.Remove(index);
		
		_ids.RemoveAt(index);

		// Remove index processing 
		for(int i = index; i < _ids.Count; i++)
		{
			if(_transitions.TryGetValue(i+1, out transit))
			{
				_transitions.Remove(i+1);
				_transitions[i] = transit;
				// ForEach runs immediately, so the captured loop variable still holds this
				// iteration's index.
				transit.ForEach(t => { t._index = i; });
			}

			_transited[i] = _transited[i+1];
		}
		
		Array.Resize(ref _transited, _ids.Count);
	}
	/// <summary>
	/// Searches only the current transition.
	/// </summary>
	public void Remove(Type type, UnityEngine.Object obj, int group, int frame)
	{
		List<Timeline> transit = _transitions[_transition];
		int index = transit.FindIndex( t => { return t._type == type && t._object == obj && t._group == group && t._frame == frame ; });
		if(index < 0)
			return;

		_timelines.Remove(transit[index]);

		TargetTransited(transit[index], _transition, true);

		transit.RemoveAt(index);
	}


	public bool begun { get { return Begun(_transition); } }

	public bool Begun(string id) { return Begun(_ids.IndexOf(id)); }

	/// <summary>
	/// Counts as begun while the ratio has moved since the last update or the changed getter last
	/// returned true.
	/// </summary>
	public bool Begun(int index) { return index >= 0 && index == _transition && (_ratio != _lastRatio || _changed); }

	/// <summary>
	/// Requires a current transition. With _transition at -1, the _ids lookup throws.
	/// </summary>
	public void Begin() { BeginAnimation(_ids[_transition], WrapMode.Once, 0, 0, 0); }

	public void Begin(WrapMode mode) { BeginAnimation(_ids[_transition], mode, 0, 0, 0); }
	
	public void Begin(float duration, float tan0, float tan1) { BeginAnimation(_ids[_transition], WrapMode.Once, duration, tan0, tan1); }
	
	public void Begin(WrapMode mode, float duration, float tan0, float tan1) { BeginAnimation(_ids[_transition], mode, duration, tan0, tan1); }


	public void Begin(string id) { Begin(id, WrapMode.Once, 0, 0, 0); }

	public void Begin(string id, WrapMode mode) { Begin(id, mode, 0, 0, 0); }

	public void Begin(string id, float duration, float tan0, float tan1) { Begin(id, WrapMode.Once, duration, tan0, tan1); }
	
	public void Begin(string id, WrapMode mode, float duration, float tan0, float tan1)
	{
		_transition = _ids.IndexOf(id);

		// An unknown id leaves _transition at -1 and starts nothing.
		if (_transition < 0)
			return;

		BeginAnimation (id, mode, duration, tan0, tan1);
	}


	public void Begin(string id, Color color, params System.Object[] targets) { Begin(id, color, false, WrapMode.Once, 0, 0, 0, targets); }

	public void Begin(string id, Color color, bool reverse, WrapMode mode, params System.Object[] targets) { Begin(id, color, reverse, mode, 0, 0, 0, targets); }
	
	public void Begin(string id, Color color, float duration, float tan0, float tan1, params System.Object[] targets) { Begin(id, color, false, WrapMode.Once, duration, tan0, tan1, targets); }
	
	public void Begin(string id, Color color, bool reverse, WrapMode mode, float duration, float tan0, float tan1, params System.Object[] targets)
	{
		// Fades from white at ratio 0 to the color at ratio 1. Both times match the default keys
		// of a new timeline, so it keeps exactly two keys.
		BeginTimeline(id, Type.Color, reverse, targets).AddValue(0, Vector4.one).AddValue(1, color);
		
		BeginAnimation(id, mode, duration, tan0, tan1);
	}


	public void Begin(string id, Type type, Vector3 value, params System.Object[] targets) { Begin(id, type, value, false, WrapMode.Once, 0, 0, 0, targets); }
	
	public void Begin(string id, Type type, Vector3 value, bool reverse, WrapMode mode, params System.Object[] targets) { Begin(id, type, value, reverse, mode, 0, 0, 0, targets); }
	
	public void Begin(string id, Type type, Vector3 value, float duration, float tan0, float tan1, params System.Object[] targets) { Begin(id, type, value, false, WrapMode.Once, duration, tan0, tan1, targets); }
	
	public void Begin(string id, Type type, Vector3 value, bool reverse, WrapMode mode, float duration, float tan0, float tan1, params System.Object[] targets)
	{
		// Starts from ones for Scale and from zeros for every other type, then goes to value at
		// ratio 1.
		BeginTimeline(id, type, reverse, targets).AddValue(0, type == Type.Scale ? Vector4.one : Vector4.zero).AddValue(1, value);
		
		BeginAnimation(id, mode, duration, tan0, tan1);
	}


	public Timeline BeginTimeline(string id, Type type)
	{
		return BeginTimeline(id, type, false);
	}
	/// <summary>
	/// Creates the transition if the id is missing. targets[0] may be a PatchBehaviour.Group, and
	/// targets[1] must be a boxed int holding the frame.
	/// </summary>
	public Timeline BeginTimeline(string id, Type type, bool reverse, params System.Object[] targets)
	{
		_transition = _ids.IndexOf(id);
		if(_transition < 0)
			Add(id);

		// When the group is not found in its patcher, IndexOf gives -1 and the timeline targets
		// the patcher's whole object.
		var group = targets.Length > 0 ? targets[0] as PatchBehaviour.Group : null;
		Timeline timeline = group == null ?
			AddTimeline(type) :
			AddTimeline(type, group._patcher.gameObject, group._patcher._groups.IndexOf(group), targets.Length > 1 ? (int) targets[1] : -1);
		
		timeline._reverse = reverse;
		
		return timeline;
	}


	/// <summary>
	/// Runs one update with _lastRatio at -1 so every target is registered and starts at ratio 0.
	/// It then sets _lastRatio to _ratio so that starting is not reported as a change.
	/// </summary>
	private void BeginInit(float duration, bool noAnimation)
	{
		// Start transition	
		_ratio = 0;
		_timeScale = duration;

		_lastRatio = -1;

		_lastTime = Time.time;
		_timeCount = 0;
				
		UpdateTransition(-1);
		_lastRatio = _ratio;
		_changed = false;

		_noAnimation = noAnimation;
	}

	/// <summary>
	/// Uses no clip, so UpdateTransition advances _ratio from elapsed time. It does not select a
	/// transition.
	/// </summary>
	public void BeginAnimation(float duration) { BeginInit(duration, true); }

	public void BeginAnimation(string id, WrapMode mode, float duration, float tan0, float tan1)
	{
		BeginInit(duration, false);
		
		Animation anim = animation;
		if(anim == null)
			anim = gameObject.AddComponent<Animation>();
		
		// A duration of zero or less plays a clip already stored under id. A positive duration
		// builds a clip whose curve takes _ratio from 0 at time 0 to 1 at time duration, with tan0
		// as the outgoing tangent and tan1 as the incoming one.
		if(duration <= 0)
		{
			if(!anim.HasClip (id))
			{
				// Logs and returns without playing.
				Debug.LogError("Transition has no animation with the name " + id + '!');
				return;
			}
		}
		else
		{
			AnimationClip clip = new AnimationClip();
			clip.SetCurve(string.Empty, typeof(PatchTransition), "_ratio", new AnimationCurve(new Keyframe(0, 0, 0, tan0), new Keyframe(duration, 1, tan1, 0)));
			anim.AddClip(clip, id);
		}
		
		anim.wrapMode = mode;
		anim.Play(id);
	}


	/// <summary>
	/// Gets a bool value that indicates whether play the current transition.
	/// </summary>
	public bool ended { get { return Ended(_transition); } }

	/// <summary>
	/// Gets a bool valus that indicates whether play the requested transition.
	/// </summary>
	public bool Ended(string id) { return Ended(_ids.IndexOf(id)); }

	/// <summary>
	/// Gets a bool valus that indicates whether play the requested transition.
	/// </summary>
	public bool Ended(int index) { return index >= 0 && index == _transition && _ratio >= 1 && _ratio == _lastRatio && !_changed; }

	/// <summary>
	/// Ends a transition immediately.
	/// </summary>
	public void End(string id) { if(_ids.IndexOf(id) == _transition) End(); }
	
	/// <summary>
	/// Ends a transition immediately.
	/// </summary>
	public void End(int index) { if(index == _transition) End(); }

	/// <summary>
	/// End transition immediately.
	/// </summary>
	public void End()
	{
		// Stops the clip and jumps to the end. The next UpdateTransition applies the final keys.
		if (_transition < 0)
			return;

		Animation anim = animation;
		if(anim != null)
			anim.Stop(_ids[_transition]);

		_ratio = 1;
	}

	/// <summary>
	/// Transit transform.
	/// </summary>
	public Matrix4x4 TransitTransform(UnityEngine.Object obj, Matrix4x4 value)
	{
		Params param;

		// Only whole-object entries (group -1, frame -1) are looked up.
		ulong targetID = Timeline.Target(obj.GetInstanceID(), -1, -1);

		// The transition matrix is applied on the right of the caller's matrix.
		if(_transition >= 0 && _transited[_transition].TryGetValue(targetID, out param))
			return value * param._transform;

		return value;
	}

	/// <summary>
	/// Transit position.
	/// </summary>
	public Vector3 TransitPosition(UnityEngine.Object obj, Vector3 value)
	{
		Params param;
		
		ulong targetID = Timeline.Target(obj.GetInstanceID(), -1, -1);
		
		if(_transition >= 0 && _transited[_transition].TryGetValue(targetID, out param))
			return value + param.position;

		return value;
	}

	/// <summary>
	/// Refresh transition. For updating next 1 frame.
	/// </summary>
	public void Refresh()
	{
		// Makes the next changed and Begun report a change.
		_lastRatio = -1;

		_lastTime = Time.time;
		_timeCount = 0;
	}
	
	/// <summary>
	/// Check If TransitPosition result has changed in this frame. (Also need changed check of transited)
	/// </summary>
	public bool changed
	{
		get
		{
			// Reading this writes _changed, which Begun and Ended then use.
			_changed = _lastRatio != _ratio || _noAnimation;
			
			return _changed;
		}
	}

	public void UpdateTransition(int baseTransition)
	{
		// Calc current time ratio
		if(_timeScale > 0)
		{
			float cur = Time.time - _lastTime;

			// No Animation mode always update time
			if(_noAnimation)
				_ratio = Mathf.Min(cur/_timeScale, 1);

			if(cur >= _timeScale)
			{
				do
				{
					cur -= _timeScale;
					_timeCount++;
				}
				while(cur >= _timeScale);
					
				_lastTime = Time.time - cur;
			}
		}

		List<Timeline> timelines;
		// There is no entry for -1, so an unselected transition returns here.
		if(!_transitions.TryGetValue(_transition, out timelines))
			return; // Not found transition


		// Calc segment index
		for (int i = 0; i < timelines.Count; i++)
		{
			Timeline timeline = timelines[i];
			
			// Calc segment index
			float time = (timeline._reverse) ? 1 - _ratio : _ratio;

			// Finds the first key later than time. With keys {0,0.5,1}, a time of 0.7 gives
			// segment {1,2} and a time of 1 gives {2,2}. A time before the first key gives {0,0}.
			int sz = 0;
			while(sz < timeline._times.Length && timeline._times[sz] <= time)
				sz++;

			timeline._segment[0] = Mathf.Max(sz-1, 0);
			timeline._segment[1] = Mathf.Min(sz, timeline.size-1);


			// Registers each target's Params the first time it is seen, before the values are
			// computed.
			TargetTransited(timeline, _transition, false);
		}


		foreach (ulong targetID in _transited[_transition].Keys)
		{	
			// Timelines for one target compose in list order, starting from an identity transform,
			// white color and zero sprite.
			bool changed = false;

			Matrix4x4 trans = Matrix4x4.identity;
			Color col = Color.white;
			Vector3 sprite = Vector3.zero;

			CacheRebuild rebuild = CacheRebuild.Never;
			
			for (int i = 0; i < timelines.Count; i++)
			{
				Timeline timeline = timelines[i];

				if(timeline.Target(gameObject) != targetID)
					continue;

				// Transition timelines only mark the target as changed. They are run in the nested
				// pass below.
				if(timeline._type == Type.Transition)
				{
					changed = true;
					continue;
				}
				
				// From, To value
				Value from = timeline.segmentValue[0];
				Value to = timeline.segmentValue[1];

				// Calc ratio
				float ratio = Mathf.Clamp01(((timeline._reverse ? 1 - _ratio : _ratio) - timeline.segmentTime[0]) / Mathf.Max(timeline.segmentTime[1] - timeline.segmentTime[0], 1e-10f));

				// Adjust Tween
				float t;
				// Uses the start key's tween. At a ratio of 0.5: Sin gives about 0.707, Exp gives
				// 0.25, Log gives about 0.740 and NoTween gives 0.
				switch (from._tween)
				{
				case Value.Tween.NoTween:	t = (int)ratio;	break;
				case Value.Tween.Sin:		t = Mathf.Sin(ratio * Mathf.PI / 2);	break;
				case Value.Tween.Exp:		t = ratio * ratio;	break;
				case Value.Tween.Log:		t = Mathf.Log10(ratio * 9 + 1);	break;
				default:
					t = ratio;
					break;
				}
				
				// Calc value
				Vector4 value = (Vector4)from + ((Vector4)to - (Vector4)from) * t;

				// Update transition
				switch (timeline._type)
				{
				case Type.Move:
					// A zero w in the start key sets the translation column, replacing any earlier
					// Move. Otherwise the transform becomes the zero matrix.
					if(from.w == 0)
						trans.SetColumn(3, Patch.GridFloor4(value, 1f));
					else
						trans = Matrix4x4.zero;
					changed = true;
					break;
				case Type.Rotate:
					// Rotations are Euler degrees, multiplied onto whatever earlier timelines
					// produced, so list order matters.
					trans *= Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(value), Vector3.one);
					changed = true;
					break;
				case Type.Scale:
					// Scales only the diagonal entries of the accumulated matrix.
					trans.m00 *= value.x;
					trans.m11 *= value.y;
					trans.m22 *= value.z;
					changed = true;
					break;
				case Type.Color:
					// The last Color or Sprite timeline for a target wins.
					col = value;
					changed = true;
					break;
				case Type.Sprite:
					sprite = value;
					changed = true;
					break;
				case Type.Matrix2x2:
					// x and y go on the diagonal, z goes to m01 and w goes to m10.
					trans *= new Matrix4x4{ m00 = value.x, m11 = value.y, m01 = value.z, m10 = value.w, m22 = 1, m33 = 1 };
					changed = true;
					break;
				case Type.Custom:
					// Custom timelines fire OnTransit but do not set changed, so a target with
					// only Custom timelines gets no Params update.
					_ui.FireEvent (PatchUI.Handler.OnTransit, this, value);
					break;
				}
				
				rebuild |= timeline._rebuild;
			}
			
			// Nothing change?
			if(!changed)
				continue;
			

			Params param = _transited[_transition][targetID];
			Params baseTrans;
			// In a nested call, the parent transition's entry for this component, keyed with the
			// nested index as its group, is composed first. Its matrix goes on the left and its
			// color multiplies in.
			if(baseTransition >= 0 && _transited[baseTransition].TryGetValue(Timeline.Target(GetInstanceID(), _transition, -1),  out baseTrans))
			{
				trans = baseTrans._transform * trans;
				col = (Color32)baseTrans._colors[0] * col;
			}

			// Each unchanged flag compares the new value with the previous one before overwriting
			// it.
			param._unchangedTransform = param._transform == trans;
			param._transform = trans;
			
			param._unchangedColor = (Color)param._colors[0] == col; 
			param._colors[0] = col;

			param._unchangedSprite = param._sprite == sprite;
			param._sprite = sprite;
				
			if(param._block != null)
			{
				// Always rebuilds, and OnlyOnClipping rebuilds only when the block's clip is
				// enabled. Otherwise the AND only ever clears the block's _unchanged flag.
				if (rebuild == CacheRebuild.Always ||
				    (rebuild & CacheRebuild.OnlyOnClipping) == CacheRebuild.OnlyOnClipping && param._block._clip._enable)
					param._block.RebuildCache();
				else
					param._block._unchanged &= param._unchangedTransform && param._unchangedColor && param._unchangedSprite;
			}
			
			
			// Process for calls from _transition_ key frames
			int can = _transition;
			// Nested updates overwrite the shared timing fields, so all of them are saved here and
			// restored after the loop.
			int timeCount = _timeCount;
			float savedRatio = _ratio;
			float lastRatio = _lastRatio;
			float timeScale = _timeScale;
			float lastTime = _lastTime;
			
			for(int i = 0; i < timelines.Count; i++)
			{
				Timeline timeline = timelines[i];
				if(timeline._type != Type.Transition || timeline.Target(gameObject) != targetID) continue;

				_transition = timeline._group;
				_timeScale = timeline._values[0].x;
				// times[0] and times[1] are the window in parent periods. For example, with
				// timeCount 1, a ratio of 0.25 and times {0.5,1}, the result is
				// (1.25-0.5)/0.5=1.5, which becomes one period and a ratio of 0.5. A ratio of -0.4
				// truncates to 0 periods and stays -0.4.
				_ratio = (timeCount + savedRatio - timeline._times[0]) / (timeline._times[1] - timeline._times[0]);
				_timeCount = (int)_ratio;
				_ratio -= _timeCount;

				// values[0].y and .z carry the nested _lastRatio and _lastTime between frames.
				// After a parent begin or refresh they are reset.
				if(lastRatio < 0)
				{
					_lastRatio = -1;
					_lastTime = Time.time;
				}
				else
				{
					_lastRatio = timeline._values[0].y;
					_lastTime = timeline._values[0].z;
				}

				if(_ratio < 0)
				{
					// A negative nested ratio means the window has not opened yet. The transform
					// is zeroed, and it counts as unchanged when the ratio and _lastRatio have the
					// same sign.
					param._unchangedTransform = _ratio * _lastRatio > 0;
					param._transform = Matrix4x4.zero;	// Hide pre
				}

				UpdateTransition(can);

				// Update last
				timeline._values[0].y = _lastRatio;
				timeline._values[0].z = _lastTime;
			}
			
			// Restores the parent's state so the remaining targets use its timing.
			_transition = can;
			_timeCount = timeCount;
			_ratio = savedRatio;
			_lastRatio = lastRatio;
			_timeScale = timeScale;
			_lastTime = lastTime;
		}
	}
}
