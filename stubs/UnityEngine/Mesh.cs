// Stand-in for UnityEngine.Mesh, MeshFilter and MeshRenderer: the mesh keeps copies of what is written to it,
// the filter and renderer hold the mesh and material a renderer child draws (nothing is rasterised).
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		Color32[] _colors32 = new Color32[0];
		int[] _triangles = new int[0];

		public Mesh() { name = string.Empty; }

		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public Color32[] colors32 { get { return (Color32[])_colors32.Clone(); } set { _colors32 = (Color32[])value.Clone(); } }

		/// <summary>Unity refuses indices past the vertices; so does this.</summary>
		public int[] triangles {
			get { return (int[])_triangles.Clone(); }
			set {
				foreach(var index in value) {
					if(index < 0 || index >= _vertices.Length) {
						Debug.LogError("Mesh.triangles is out of bounds: " + index + " of " + _vertices.Length + " vertices");
						return;
					}
				}
				_triangles = (int[])value.Clone();
			}
		}

		public int vertexCount { get { return _vertices.Length; } }
		public Bounds bounds { get; private set; }

		public void Clear()
		{
			_vertices = new Vector3[0];
			_uv = new Vector2[0];
			_colors32 = new Color32[0];
			_triangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			var b = _vertices.Length > 0 ? new Bounds(_vertices[0], Vector3.zero) : new Bounds();
			foreach(var v in _vertices) {
				b.Encapsulate(v);
			}
			bounds = b;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
	}

	public class MeshRenderer : Renderer
	{
	}
}
