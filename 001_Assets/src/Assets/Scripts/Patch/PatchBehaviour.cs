using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PatchBehaviour : MonoBehaviour
{
	public class Params
	{
		public int _layer = 0;
		public int _queue = 0;
		public Matrix4x4 _transform = Matrix4x4.identity;
		
		public static Params _null = new Params();
	}
	
	public Params _behaved = Params._null;
	
	public Patch.Clip _clip = new Patch.Clip();
	
	public static PatchWorker _worker = null;
	public PatchCacher _cacher = null;
	
	[HideInInspector]
	public PatchCache.Params[] _cached = null;
	public Patch[] _sorters = new Patch[0];
	
	public bool _fixedRootBlock = false;
	
	[HideInInspector]
	public int _order = 0;
	[System.NonSerialized]
	public List<PatchBehaviour> _patchers = new List<PatchBehaviour>();
	
	[System.NonSerialized]
	public PatchBehaviour _root = null;
	
	[System.NonSerialized]
	public Matrix4x4 _localTransform = Matrix4x4.identity;
	[System.NonSerialized]
	public bool _localChanged = false;
	
	[System.NonSerialized]
	public PatchUI _ui = null;
	
	public PatchTransition.Params _transited = PatchTransition.Params._null;
	
	[System.NonSerialized]
	public bool _unchanged = false;

	public static Matrix4x4 _nullTransform = Matrix4x4.zero;
	
	[System.NonSerialized]
	public List<int> _atlases = new List<int>();
	[System.NonSerialized]
	public List<int> _fonts = new List<int>();
	protected List<MeshFilter> _meshFilters = new List<MeshFilter>();
	protected List<MeshRenderer> _meshRenderers = new List<MeshRenderer>();
	
	public List<PatchBehaviour.Group> _groups = new List<PatchBehaviour.Group>();
	
	public static List<IEnumerator> _preupdaters = new List<IEnumerator>();
	
	public enum Type : int
	{
		Sprite,
		Sprite3,
		Sprite9,
		Text,
		Draw,
		Control = 100
	}
	[System.Serializable]
	public class Frame
	{
		[System.Flags()]
		public enum State : int
		{
			Background = 0
		,	Normal = 1 << 0
		, 	Highlighted = 1 << 1
		, 	Selected = 1 << 2
		, 	Disabled = 1 << 3
		, 	Hovered = 1 << 4
		, 	Focused = 1 << 5
		, 	SelectionLocked = 1 << 6
		, 	PartiallySelected = 1 << 7
		, 	PartiallyLocked = 1 << 8 
		, 	Hidden = 1 << 9
		, 	Overlay = 0x3FF
		}
		
		public Frame(int id){ _id = id; }
		
		public PatchBehaviour.Frame Clone(int id)
		{
			PatchBehaviour.Frame frame =
				(PatchBehaviour.Frame)MemberwiseClone();
			frame._id = id;
			frame._patched = _patched.Clone();
			frame._control = null;
			return frame;
		}
		public void CopyTo(PatchBehaviour.Frame frame)
		{
			frame._name = _name;
			frame._hidden = _hidden;
			frame._rotated = _rotated;
			frame._position = _position;
			frame._rotation = _rotation;
			frame._scale = _scale;
			frame._color = _color;
			Array.Resize(ref frame._patched._colors, _patched._colors.Length);
			_patched._colors.CopyTo(frame._patched._colors, 0);
			frame._offset = _offset;
			_piece.CopyTo(frame._piece);
			frame._control = null;
			frame._controller = _controller;
			frame._states = _states;
		}
		
		public PatchBehaviour.Type _type;
		public int _id;
		public string _name;
		public bool _hidden = false;
		public bool _rotated = false;
		public Vector3 _position;
		public Vector3 _rotation;
		public Vector3 _scale = Vector3.one;
		[System.NonSerialized]
		public Matrix4x4 _transform;
		[System.NonSerialized]
		public bool _unchanged = false;
		public Color32 _color = PatchFont._white32;
		public PatchTransition.Params _transited = PatchTransition.Params._null;
		public Patch.Params _patched = new Patch.Params();
		
		public int _offset = 0;
		public PatchBehaviour.Piece _piece = null;
		public string _controller = string.Empty;
		[System.NonSerialized]
		public PatchBehaviour.Piece _control = null;
		
		public PatchBehaviour.Frame.State _states = PatchBehaviour.Frame.State.Background;
	}
	public struct Layout
	{
		public enum Arrange : int
		{
			NoLayout
		,	Horizontal
		,	Vertical
		}
		
		public Arrange _arrange;
		public float _left;
		public float _top;
		public float _right;
		public float _bottom;
	}
	public class Group
	{
		public Group(PatchBehaviour patcher, PatchBehaviour.Frame frame)
		{
			_frames = new List<Frame>();
			_patcher = patcher;
			_frame = frame;
		}
		public Group(List<PatchBehaviour.Frame> frames, PatchBehaviour patcher, PatchBehaviour.Frame frame)
		{
			_frames = frames;
			_patcher = patcher;
			_frame = frame;
		}
		
		public List<PatchBehaviour.Frame> _frames;
		public PatchBehaviour _patcher;
		public int _order;
		public int size { get { return _frames.Count; } }
		
		public PatchBehaviour.Frame _frame;
		public PatchBehaviour.Layout[] _layouts = new PatchBehaviour.Layout[8];
		public int _layout = 0;
		public float _layoutWidth = 0;
		public float _layoutHeight = 0;
	}	
	
	public class Piece
	{
		public static Func<PatchBehaviour.Frame, PatchBehaviour.Piece> _thisAllocator =
		(PatchBehaviour.Frame f)=>{
			f._piece._unchanged = false; return f._piece;
		};
		
		public virtual PatchBehaviour.Piece Clone(PatchBehaviour.Frame frame){ return null; }
		public virtual void CopyTo(PatchBehaviour.Piece piece){}
		public virtual void DropPatch(){}
		
		public PatchBehaviour.Frame _frame;
		public float _width;
		public float _height;
		public TextAnchor _pivot;
		
		[System.NonSerialized]
		public bool _unchanged;
	}
	
	public bool cacheRebuilding
	{
		get { return _cacher == null || !_cacher._flushed[0]; }
	}
	public bool cacheRebuildingReserved
	{
		get { return _cacher == null || !_cacher._flushed[_cacher._flushLock]; }
	}
	public void RebuildCache()
	{
		if(_cacher != null)
		{
			_cacher._flushed[_cacher._flushLock] = false;
		}
	}
	public void ReserveRebuildCache()
	{
		if(_cacher != null)
		{
			_cacher._flushed[1] = false;
		}
	}
	public bool LockCache()
	{
		_cacher._flushLock = 1;
		return !_cacher._flushed[0];
	}
	public bool UnlockCache()
	{
		bool flushed0 = _cacher._flushed[0];
		if(_cacher._flushLock > 0)
		{
			_cacher._flushed[0] = _cacher._flushed[1];
			_cacher._flushLock = 0;
		}
		_cacher._flushed[1] = true;
		return !flushed0;
	}
	public void ResizeSorters()
	{
		Array.Resize(ref _sorters, _cached.Length);
		for(int i = 0; i < _sorters.Length; i++)
		{
			if(_sorters[i] == null)
			{
				_sorters[i] = Patch.MakePool();
			}
		}
	}
	protected void SortPatcher(PatchBehaviour patcher)
	{
		List<PatchBehaviour> patchers = _root != null ? _root._patchers : _patchers;
		
		int index = patchers.IndexOf(patcher);
		if(index >= 0)
		{
			patchers.RemoveAt(index);
		}
		
		for(index = 0; index < patchers.Count; index++)
		{
			if(_order < patchers[index]._order)
			{
				patchers.Insert(index, patcher);
				return;
			}
		}
		patchers.Add(patcher);
	}
	public PatchBehaviour root
	{
		get { return _root ?? AwakeRoot(); }
	}
	public PatchBehaviour AwakeRoot()
	{
		Transform parent = transform.parent;
		if(_fixedRootBlock)
		{
			_root = this;
		}
		else if(parent != null)
		{
			_root = parent.GetComponent<PatchBehaviour>();
			if(_root != null)
			{
				_root = _root._root ?? _root.AwakeRoot();
			}
			else
			{
				_root = transform.root.GetComponent<PatchBehaviour>() ?? this;
			}
		}
		else
		{
			_root = transform.root.GetComponent<PatchBehaviour>() ?? this;
		}
		
		if(_root != this)
		{
			_behaved = Params._null;
		}
		
		if(_root._behaved == Params._null)
		{
			_root._behaved = new Params();
		}
		
		if(_root._cacher == null)
		{
			_root._cacher = PatchCacher.Alloc();
		}
		
		_cacher = _root._cacher;
		
		return _root;
	}
	
	public void UpdateRoot()
	{
		if(_root == null)
			return;
		
		Transform rootTransform = _root.transform;
		Transform thisTransform = transform;
		
		_root._behaved._layer = _root.gameObject.layer;
		_root._behaved._transform = rootTransform.localToWorldMatrix;
		
		if(thisTransform != rootTransform)
		{
			Matrix4x4 localTransform =
				rootTransform.localToWorldMatrix.inverse * thisTransform.localToWorldMatrix;
			localTransform.m03 = Patch.GridFloor(localTransform.m03);
			localTransform.m13 = Patch.GridFloor(localTransform.m13);
			if(_transited != PatchTransition.Params._null)
			{
				localTransform *= _transited._transform;
			}
			_localChanged = _localTransform != localTransform;
			_localTransform = localTransform;
		}
		else if(_transited != PatchTransition.Params._null)
		{
			_localChanged = _localTransform != _transited._transform;
			_localTransform = _transited._transform;
		}
		else if(_localTransform != Matrix4x4.identity)
		{
			_localChanged = true;
			_localTransform = Matrix4x4.identity;
		}
		else
		{
			_localChanged = false;
		}
		
		_localChanged |= !_transited._unchangedColor;
	}
	public virtual void Reset(){ RebuildCache(); }
	public virtual void Invalidate(){ _unchanged = false; }
	
	public virtual void EnableSelf(){}
	public virtual void UpdateSelf(){}
	
	public PatchUI parentUI
	{
		get { return (_ui == null || _ui._parentUI == null)? null : _ui._parentUI; }
	}
	public Matrix4x4 transitedTransform
	{
		get { return transform.localToWorldMatrix * _transited._transform; }
	}
	public Vector3 transitedPosition
	{
		get { return transform.position + _transited.position; }
	}
	public Vector3 transitedLocalPosition
	{
		get { return transform.localPosition + _transited.position; }
	}
	
	protected void FindRenderers()
	{
		foreach(Transform child in transform)
		{
			if(child.name.StartsWith("Patch Renderer"))
			{
				MeshRenderer meshRenderer = child.GetComponent<MeshRenderer>();
				if(meshRenderer != null && !_meshRenderers.Contains(meshRenderer))
				{
					_meshFilters.Add(child.GetComponent<MeshFilter>());
					_meshRenderers.Add(meshRenderer);
				}
			}
		}
	}
	protected void ClearRenderer(int r)
	{
		for(int i = r; i < _meshRenderers.Count;)
		{
			if(_meshFilters[i] == null ||
				_meshRenderers[i] == null)
			{
				_meshFilters.RemoveAt(i);
				_meshRenderers.RemoveAt(i);
				continue;
			}
			
			_meshFilters[i].mesh = null;
			_meshRenderers[i].material = null;
			_meshRenderers[i].gameObject.SetActive(false);
			i++;
		}
	}
	protected void DestroyRenderer(int r)
	{
		for(int i = r; i < _meshRenderers.Count; i++)
		{
			if(_meshRenderers[i] != null)
			{
				DestroyImmediate(_meshRenderers[i].gameObject);
			}
		}
		_meshFilters.Clear();
		_meshRenderers.Clear();
	}
	
	protected void LateUpdate()
	{
		if(_root != this)
		{
			if(_meshRenderers.Count > 0)
			{
				DestroyRenderer(0);
			}
			return;
		}
		
		int count = _patchers.Count; {
			
			bool unsorted = true;
			
			if(cacheRebuilding)
			{
				List<PatchBehaviour> blocks = new List<PatchBehaviour>();
				
				for(int p = 0; p < count; )
				{
					PatchBehaviour patcher = _patchers[p];
					if(patcher == null){ count--; _patchers.RemoveAt(p); continue; }
					
					if(!patcher._unchanged && patcher is PatchBlock)
					{
						blocks.Add(patcher);
					}
					p++;
				}
				
				for(int b = 0; b < blocks.Count; b++)
				{
					blocks[b].UpdateSelf();
				}
				count = _patchers.Count;
				
				for(int p = 0; p < count; p++)
				{
					var patcher = _patchers[p];
					for(int a = 0; a < patcher._atlases.Count; a++)
					{
						_worker.LoadAtlas(patcher._atlases[a]);
					}
				}
			}
			
			_behaved._queue = _order; int s = 0;
			while(unsorted)
			{
				unsorted = false;
				for(int p = 0; p < count; p++)
				{
					PatchBehaviour patcher = _patchers[p];
					if(s >= patcher._sorters.Length)
						continue;
					
					Patch top = patcher._sorters[s];
					PatchCache.Params cached = patcher._cached[s];
					
					Patch node = top._link[1];
					while(node != top)
					{
						Patch cur = node; node = node._link[1];
						_cacher.CachePatch(cached, _behaved, cur);
					}
					
					unsorted = true;
					top._link[0] = top;
					top._link[1] = top;
				}
				s++;
			}
			
			if(UnlockCache())
			{
				_cacher.FlushCache();
			}
			else if(count > 0)
			{
				for(PatchCache cur = _cacher._caches._next; cur != _cacher._caches; cur = cur._next)
				{
					cur.Flush(); if(cur == _cacher._last) break;
				}
				for(int i = 0; i < _cacher._fonts.Count; i++)
				{
					_cacher._fonts[i].FlushTypes();
				}
			}
		}
		_patchers.Clear();
		
		if(_cacher._last == null)
		{
			if(_meshRenderers.Count > 0)
			{
				ClearRenderer(0);
			}
			return;
		}
		
		int next = 0;
		
		Vector3 offset = transform.position;
		offset.x = Patch.GridFloor(offset.x) - offset.x;
		offset.y = Patch.GridFloor(offset.y) - offset.y;
		offset.z = 0;
		
		for(PatchCache cur = _cacher._caches._next; cur != _cacher._caches; cur = cur._next)
		{
			cur._material.mainTexture = cur._atlas._textures[cur._texture];
			
			string name = "Patch Renderer" + '(' + this.name + ',' + cur._material.renderQueue + ')';
			MeshFilter meshFilter = null;
			MeshRenderer meshRenderer = null;
			if(_meshRenderers.Count > next)
			{
				meshFilter = _meshFilters[next];
				meshRenderer = _meshRenderers[next];
				meshRenderer.name = name;
				meshRenderer.transform.localPosition = offset;
			}
			else
			{
				GameObject child = new GameObject(name,
					typeof(MeshFilter),
					typeof(MeshRenderer));
				Transform t = child.transform;
				
				t.parent = transform;
				t.localPosition = offset;
				t.localRotation = Quaternion.identity;
				t.localScale = Vector3.one;
				
				meshFilter = child.GetComponent<MeshFilter>();
				meshRenderer = child.GetComponent<MeshRenderer>();
				meshRenderer.castShadows = false;
				meshRenderer.receiveShadows = false;
				
				_meshFilters.Add(meshFilter);
				_meshRenderers.Add(meshRenderer);
			}
			
			meshFilter.mesh = cur._mesh;
			meshRenderer.material = cur._material;
			meshRenderer.gameObject.SetActive(true);
			meshRenderer.gameObject.layer = cur._behaved._layer;
			next++;
			
			if(cur == _cacher._last) break;
		}
		
		if(_meshRenderers.Count > next)
		{
			ClearRenderer(next);
		}
	}
	
	[System.Diagnostics.Conditional("PATCH_LOG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	public static void LOG(string format, params object[] args)
	{
		Debug.Log(string.Format(format, args));
		
#if UNITY_ANDROID && !UNITY_EDITOR
		AndroidJNI.PushLocalFrame(0);
		AndroidJavaClass jc_android_util = new AndroidJavaClass("android.util.Log");
		jc_android_util.CallStatic<int>("i", new object[]{"Unity", string.Format(format, args)});
		AndroidJNI.PopLocalFrame(IntPtr.Zero);
#endif
	}
	[System.Diagnostics.Conditional("PATCH_LOG")]
	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void LOG_WARNING(string format, params object[] args)
	{
		Debug.LogWarning(string.Format(format, args));
		
#if UNITY_ANDROID && !UNITY_EDITOR
		AndroidJNI.PushLocalFrame(0);
		AndroidJavaClass jc_android_util = new AndroidJavaClass("android.util.Log");
		jc_android_util.CallStatic<int>("i", new object[]{"Unity", string.Format(format, args)});
		AndroidJNI.PopLocalFrame(IntPtr.Zero);
#endif
	}
	
	[System.Diagnostics.Conditional("PATCH_LOG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	public static void ASSERT(bool expression, string format, params object[] args)
	{
		if(!expression)
		{
			Debug.LogError(string.Format(format, args));
		}
	}
	
	public static int StartPreupdater(IEnumerator preupdater)
	{
		int handle = _preupdaters.Count;
		_preupdaters.Add(preupdater);
		return handle;
	}
	public static int WrapPreupdater(Action updater)
	{
		int handle = _preupdaters.Count;
		_preupdaters.Add(MakePreupdater(updater));
		return handle;
	}
	static IEnumerator MakePreupdater(Action updater)
	{
		while(true)
		{
			yield return null;
			updater();
		}
	}
	public static void StopPreupdater(int preupdater)
	{
		_preupdaters[preupdater] = null;
	}
	
	public static void MultiplyColor32(ref Color32 color, Color32 c)
	{
		color.r = (byte)((int)color.r * c.r / 255);
		color.g = (byte)((int)color.g * c.g / 255);
		color.b = (byte)((int)color.b * c.b / 255);
		color.a = (byte)((int)color.a * c.a / 255);
	}
	public static void BitBlt(
		Color32[] pixels0, int x0, int y0, int w0, int h0, int p0, int r0,
		Color32[] pixels1, int x1, int y1, int p1, int r1)
	{
		for(int y = 0; y < h0; y++)
		{
			Array.Copy(pixels1, (r1 - y1 - 1 - y) * p1 + x1,
				       pixels0, (r0 - y0 - 1 - y) * p0 + x0, w0);
		}
	}
}
