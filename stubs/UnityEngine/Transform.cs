// Stand-in for UnityEngine.Transform's placement: local position, rotation and scale, and the matrices and points they give through the parents.
namespace UnityEngine
{
	public partial class Transform
	{
		Vector3 _localPosition = Vector3.zero;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Matrix4x4 localToWorldMatrix {
			get {
				var local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return _parent == null ? local : _parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position {
			get { return _parent == null ? _localPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Vector3 TransformPoint(Vector3 point) { return localToWorldMatrix.MultiplyPoint3x4(point); }
		public Vector3 InverseTransformPoint(Vector3 point) { return worldToLocalMatrix.MultiplyPoint3x4(point); }
	}
}
