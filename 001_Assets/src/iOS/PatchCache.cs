/*
 * Batches patches that share an atlas texture, shader and mode into one Unity mesh and material
 * per cache. Patches are appended to a circular doubly linked list headed by the sentinel
 * `_patches`. `Flush` walks that list in stack or queue order and writes each patch's vertices,
 * UVs and colors into shared arrays. It then uploads to the mesh only the arrays that changed, and
 * sets the material's render queue from the cache's order. `Clear` empties the list but keeps the
 * arrays, so the next flush can skip unchanged patches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PatchCache
{
	public enum Mode
	{
		Stack,
		Queue
	}

	[Serializable]
	public class Params
	{
		public Shader _shader;
		public Mode _mode;
		public Color _color;
	}

	/// <summary>
	/// Upper bound on vertices per cache: 16384 vertices is 4096 quads and 24576 triangle indices
	/// in `_quads`.
	/// </summary>
	const int VertexMax = 16384;

	public PatchCache()
	{
	}

	/// <summary>
	/// Material and mesh names get a static counter suffix, so each instance has a distinct name.
	/// </summary>
	public PatchCache(PatchWorker.Atlas atlas, int texture, Shader shader)
	{
		this._atlas = atlas;
		this._texture = texture;
		this._material = PatchBehaviour._worker.InstantiateMaterial(shader, ("patch_default" + PatchCache._materialCount++));
		this._patches = new Patch();
		this._mesh = PatchBehaviour._worker.InstantiateMesh("patch_default" + PatchCache._meshCount++);
		this._vertices = new Vector3[0];
		this._triangles = new int[0];
		this._uv = new Vector2[0];
		this._colors = new Color32[0];
	}

	/// <summary>
	/// Builds a shared index table with two triangles per quad. For quad base k these are (k, k+2,
	/// k+1) and (k, k+3, k+2), so the quad at vertices 4–7 yields 4,6,5,4,7,6.
	/// </summary>
	static PatchCache()
	{
		PatchCache._quads = new int[VertexMax * 3 / 2];
		int k = 0;
		int i = 0;
		for (int j = 0; j < VertexMax / 4; ++j) {
			PatchCache._quads[i++] = k;
			PatchCache._quads[i++] = k + 2;
			PatchCache._quads[i++] = k + 1;
			PatchCache._quads[i++] = k;
			PatchCache._quads[i++] = k + 3;
			PatchCache._quads[i++] = k + 2;
			k += 4;
		}
	}

	public Texture2D texture {
		get {
			return this._atlas._textures[this._texture];
		}
	}

	public void Unload()
	{
		UnityEngine.Object.DestroyImmediate(this._material, allowDestroyingAssets:true);
		this._material = null;
		UnityEngine.Object.DestroyImmediate(this._mesh, allowDestroyingAssets:true);
		this._mesh = null;
	}

	/// <summary>
	/// Appends the patch at the tail: `_link[1]` runs forward in insertion order and `_link[0]`
	/// runs backward, with the sentinel closing both ends.
	/// </summary>
	public PatchCache Batch(Patch patch)
	{
		patch._batch = this._batch;
		patch._link[0] = this._patches._link[0];
		patch._link[1] = this._patches;
		this._patches._link[0]._link[1] = patch;
		this._patches._link[0] = patch;
		this._count++;
		this._vertexCount += patch._clipped.Length;
		return this;
	}

	/// <summary>
	/// Bumping `_batch` gives patches batched after this call a new batch number, while the arrays
	/// keep their sizes.
	/// </summary>
	public void Clear()
	{
		this._batch++;
		this._count = 0;
		this._vertexCount = 0;
		this._patches._link[0] = this._patches;
		this._patches._link[1] = this._patches;
	}

	public void Flush()
	{
		// `resized` is true when `ResizeMesh` left the sizes unchanged; only then can a patch that
		// kept its slot skip copying.
		bool resized = !this.ResizeMesh();
		bool vertices = resized;
		bool uv = resized;
		bool colors = resized;
		int i = 0;
		// Stack walks backward (newest first); Queue walks forward (oldest first).
		int link = (this._mode == Mode.Stack ? 0 : 1);
		for (Patch patch = this._patches._link[link]; patch != this._patches; patch = patch._link[link]) {
			bool matched = resized && patch._cache == this && patch._index == i;
			patch._cache = this;
			patch._index = i;
			// Each flag stays true only if every patch is unchanged in place or its copy call
			// returns true; a false flag uploads that array.
			vertices &= matched && patch._unchangedVertices && patch._clip._unchanged || patch.CopyVertices(this._vertices);
			uv &= matched && patch._unchangedUV && patch._clip._unchanged || patch.CopyUV(this._uv);
			colors &= matched && patch._unchangedColors || patch.CopyColors(this._colors);
			// Advances by quads: a patch with 8 clipped vertices moves `i` by 2.
			i += patch._clipped.Length >> 2;
		}
		if (!resized) {
			this._mesh.Clear();
			this._mesh.vertices = this._vertices;
			this._mesh.uv = this._uv;
			this._mesh.colors32 = this._colors;
			// Triangles are assigned after the vertices they index, as Unity checks indices
			// against the current vertex count.
			this._mesh.triangles = this._triangles;
		}
		else {
			if (!vertices) {
				this._mesh.vertices = this._vertices;
				this._mesh.RecalculateBounds();
			}
			if (!uv) {
				this._mesh.uv = this._uv;
			}
			if (!colors) {
				this._mesh.colors32 = this._colors;
			}
		}
		this._material.renderQueue = this._material.shader.renderQueue + this._behaved._queue + this._order;
	}

	bool ResizeMesh()
	{
		if (this._vertices.Length == this._vertexCount) {
			return false;
		}
		Array.Resize(ref this._vertices, this._vertexCount);
		int count = this._triangles.Length;
		// Six indices per four vertices; for example, 8 vertices give 12 indices.
		int length = this._vertexCount / 2 * 3;
		if (count != length) {
			Array.Resize(ref this._triangles, length);
			if (count < length) {
				// Growth copies from the same offset in `_quads`, since each entry depends on its
				// position.
				Array.Copy(PatchCache._quads, count, this._triangles, count, length - count);
			}
		}
		Array.Resize(ref this._uv, this._vertexCount);
		Array.Resize(ref this._colors, this._vertexCount);
		return true;
	}

	static int _meshCount;
	static int _materialCount;
	public PatchWorker.Atlas _atlas;
	public int _texture;
	public Material _material;
	public Mode _mode;
	public PatchBehaviour.Params _behaved;
	public int _order;
	public int _count;
	public int _vertexCount;
	public Patch _patches;
	public int _batch;
	public Mesh _mesh;
	public Vector3[] _vertices;
	public int[] _triangles;
	public Vector2[] _uv;
	public Color32[] _colors;
	static int[] _quads;
	public PatchCache _previous;
	public PatchCache _next;
}
