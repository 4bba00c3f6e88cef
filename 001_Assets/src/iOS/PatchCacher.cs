/*
 * Keeps an ordered ring of `PatchCache` batches behind a sentinel and a cursor, `_cache`, that
 * marks the cache currently being filled. `CachePatch` either adds a patch to the cursor's cache
 * or moves the cursor to a matching or new cache, flushing the one it leaves. `FlushCache` ends a
 * pass and resets the cursor. Every allocated cacher is registered statically, so atlases are
 * removed from the worker only when no registered cache still uses them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PatchCacher
{
	/// <summary>
	/// The sentinel cache has no atlas or material and points to itself both ways.
	/// </summary>
	public static PatchCacher Alloc()
	{
		var cacher = new PatchCacher();
		cacher._caches = new PatchCache();
		cacher._caches._previous = cacher._caches;
		cacher._caches._next = cacher._caches;
		cacher._cache = cacher._caches;
		PatchCacher._allCachers.Add(cacher);
		return cacher;
	}

	public void Free()
	{
		this.Clear();
		// Unregistering first keeps this cacher's own caches from counting in `IsAtlasCached`
		// during the loop below.
		PatchCacher._allCachers.Remove(this);
		for (PatchCache cache = this._caches._next; cache != this._caches; cache = cache._next) {
			cache.Unload();
			PatchCacher.ClearAtlas(cache._atlas);
		}
		this._caches._previous = this._caches;
		this._caches._next = this._caches;
		// Remove and unload removed atlases in all fonts.
		foreach (var font in PatchBehaviour._worker._fonts) {
			var atlas = font._charAtlas;
			if (atlas == null) {
				continue;
			}
			int removed = 0;
			for (int i = 0; i < atlas._textures.Length; ++i) {
				if (atlas._textures[i] == null) {
					font.RemoveTexture(i);
					removed++;
				}
			}
			if (removed > 0 && atlas._textures.Length <= removed) {
				// All textures are removed now.
				font.Unload();
			}
		}
	}

	/// <summary>
	/// Resets per-pass state only; linked caches and their meshes stay for reuse.
	/// </summary>
	public void Clear()
	{
		this._cache = this._caches;
		this._count = 0;
		this._flushed[0] = false;
		this._flushed[1] = false;
		this._flushLock = 0;
		this._last = null;
	}

	/// <summary>
	/// An atlas counts as cached if any cache uses it directly or uses an atlas sharing any of its
	/// textures.
	/// </summary>
	public static bool IsAtlasCached(PatchWorker.Atlas atlas)
	{
		for (int i = 0; i < PatchCacher._allCachers.Count; ++i) {
			PatchCacher cacher = PatchCacher._allCachers[i];
			for (PatchCache cache = cacher._caches._next; cache != cacher._caches; cache = cache._next) {
				if (cache._atlas == atlas) {
					return true;
				}
				foreach (Texture2D texture in atlas._textures) {
					if (Array.IndexOf(cache._atlas._textures, texture) >= 0) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Removal needs three conditions: the atlas is not persistent, it is registered with the
	/// worker, and no cache uses it.
	/// </summary>
	public static void ClearAtlas(PatchWorker.Atlas atlas)
	{
		if (!atlas._persistent &&
			PatchBehaviour._worker._atlases.Contains(atlas) && !PatchCacher.IsAtlasCached(atlas))
		{
			PatchBehaviour._worker.RemoveAtlas(atlas);
		}
	}

	public static void ClearAtlases()
	{
		foreach (PatchWorker.Atlas atlas in PatchWorker.singleton._atlases) {
			PatchCacher.ClearAtlas(atlas);
		}
	}

	public void CachePatch(PatchCache.Params cached, PatchBehaviour.Params behaved, Patch patch)
	{
		// An empty cursor cache that matches except for color is recolored in place rather than
		// replaced.
		if (this._cache._atlas != null &&
			this._cache._atlas._textures[this._cache._texture] == patch._atlas._textures[patch._texture] &&
			this._cache._material != null &&
			this._cache._material.shader == cached._shader &&
			this._cache._mode == cached._mode &&
			this._cache._material.color != cached._color && this._cache._count <= 0)
		{
			this._cache._material.color = cached._color;
		}
		if (this._cache._atlas == null ||
			this._cache._atlas._textures[this._cache._texture] != patch._atlas._textures[patch._texture] ||
			this._cache._material == null ||
			this._cache._material.shader != cached._shader ||
			this._cache._mode != cached._mode ||
			this._cache._material.color != cached._color && this._cache._count > 0 ||
			this._cache._behaved != behaved)
		{
			// Searches forward from the cursor for a reusable cache; matching here compares atlas
			// and texture index rather than the texture object.
			PatchCache cache = this._cache._next;
			for (; cache != this._caches; cache = cache._next) {
				if (cache._atlas == patch._atlas &&
					cache._texture == patch._texture &&
					cache._material.shader == cached._shader &&
					cache._mode == cached._mode &&
					cache._behaved == behaved)
				{
					break;
				}
			}
			// add new cache if not found
			if (cache == this._caches) {
				cache = new PatchCache(patch._atlas, patch._texture, cached._shader);
				cache._mode = cached._mode;
				cache._behaved = behaved;
			}
			else {
				// A found cache is unlinked so it can be relinked right after the cursor.
				cache._previous._next = cache._next;
				cache._next._previous = cache._previous;
			}
			cache._material.color = cached._color;
			cache._order = this._count++; // draw the front in the first not to be masked
			if (cache._mode == PatchCache.Mode.Stack) {
				// In Stack mode, later caches get lower orders and so lower render queues; the
				// third cache switched to gets order -2.
				cache._order = -cache._order;
			}
			cache.Clear();
			// append new cache
			if (this._cache._count > 0 || this._cache == this._caches) {
				cache._previous = this._cache;
				cache._next = this._cache._next;
				this._cache._next._previous = cache;
				this._cache._next = cache;
				if (this._cache._count > 0) {
					this._cache.Flush();
					this._last = this._cache;
				}
				else {
					this._last = null;
				}
			}
			// otherwise
			else {
				cache._previous = this._cache._previous;
				cache._next = this._cache;
				this._cache._previous._next = cache;
				this._cache._previous = cache;
			}
			this._cache = cache;
		}
		this._cache.Batch(patch);
		// Marks the pass as having unflushed changes.
		this._flushed[0] = false;
	}

	public void FlushCache()
	{
		// Flushes the last cache filled in this pass; `_last` keeps the most recently flushed
		// cache.
		if (this._cache._count > 0) {
			this._cache.Flush();
			this._last = this._cache;
		}
		else if (this._count <= 0) {
			this._last = null;
		}
		for (int i = 0; i < this._fonts.Count; ++i) {
			this._fonts[i].FlushTypes();
		}
		this._fonts.Clear();
		// if requested, old caches are unloaded at first
		if (this._clear) {
			// Caches after the cursor were not used this pass; they are cut from the ring and
			// unloaded.
			PatchCache old = this._cache._next;
			this._cache._next = this._caches;
			this._caches._previous = this._cache;
			for (; old != this._caches; old = old._next) {
				old.Unload();
			}
			this._clear = false;
		}
		this._cache = this._caches;
		this._count = 0;
	}

	public bool _clear;
	public int _count;
	public PatchCache _caches;
	PatchCache _cache;
	static List<PatchCacher> _allCachers = new List<PatchCacher>();
	/// <summary>
	/// Starts as {false, true}, but `Clear` sets both entries to false.
	/// </summary>
	public bool[] _flushed = new bool[] { false, true };
	public int _flushLock;
	public List<PatchFont> _fonts = new List<PatchFont>();
	public PatchCache _last;
}
