// Stand-in for UnityEngine.Matrix4x4: row/column fields mRC, TRS, product, inverse and point transforms; == compares columns as Unity does.
namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }
		public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; } }

		public float this[int row, int column] {
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		public float this[int index] {
			get {
				switch(index) {
				case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
				case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
				case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
				case 12: return m03; case 13: return m13; case 14: return m23; default: return m33;
				}
			}
			set {
				switch(index) {
				case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
				case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
				case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
				case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; default: m33 = value; break;
				}
			}
		}

		public Vector4 GetColumn(int i) { return new Vector4(this[0, i], this[1, i], this[2, i], this[3, i]); }

		public void SetColumn(int i, Vector4 v)
		{
			this[0, i] = v.x;
			this[1, i] = v.y;
			this[2, i] = v.z;
			this[3, i] = v.w;
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			float x = q.x, y = q.y, z = q.z, w = q.w;
			return new Matrix4x4 {
				m00 = (1f - 2f * (y * y + z * z)) * s.x, m01 = 2f * (x * y - w * z) * s.y, m02 = 2f * (x * z + w * y) * s.z, m03 = pos.x,
				m10 = 2f * (x * y + w * z) * s.x, m11 = (1f - 2f * (x * x + z * z)) * s.y, m12 = 2f * (y * z - w * x) * s.z, m13 = pos.y,
				m20 = 2f * (x * z - w * y) * s.x, m21 = 2f * (y * z + w * x) * s.y, m22 = (1f - 2f * (x * x + y * y)) * s.z, m23 = pos.z,
				m33 = 1f
			};
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			var r = new Matrix4x4();
			for(int i = 0; i < 4; ++i) {
				for(int j = 0; j < 4; ++j) {
					r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
				}
			}
			return r;
		}

		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}

		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
		}

		/// <summary>The inverse by Gauss-Jordan elimination; a singular matrix gives the zero matrix, as in Unity.</summary>
		public Matrix4x4 inverse {
			get {
				var a = new double[4, 8];
				for(int i = 0; i < 4; ++i) {
					for(int j = 0; j < 4; ++j) {
						a[i, j] = this[i, j];
					}
					a[i, i + 4] = 1.0;
				}
				for(int c = 0; c < 4; ++c) {
					int pivot = c;
					for(int r = c + 1; r < 4; ++r) {
						if(System.Math.Abs(a[r, c]) > System.Math.Abs(a[pivot, c])) pivot = r;
					}
					if(System.Math.Abs(a[pivot, c]) < 1e-12) {
						return zero;
					}
					for(int j = 0; j < 8; ++j) {
						double t = a[c, j]; a[c, j] = a[pivot, j]; a[pivot, j] = t;
					}
					double d = a[c, c];
					for(int j = 0; j < 8; ++j) a[c, j] /= d;
					for(int r = 0; r < 4; ++r) {
						if(r == c) continue;
						double f = a[r, c];
						for(int j = 0; j < 8; ++j) a[r, j] -= f * a[c, j];
					}
				}
				var m = new Matrix4x4();
				for(int i = 0; i < 4; ++i) {
					for(int j = 0; j < 4; ++j) {
						m[i, j] = (float)a[i, j + 4];
					}
				}
				return m;
			}
		}

		public static bool operator ==(Matrix4x4 a, Matrix4x4 b)
		{
			return a.GetColumn(0) == b.GetColumn(0) && a.GetColumn(1) == b.GetColumn(1) && a.GetColumn(2) == b.GetColumn(2) && a.GetColumn(3) == b.GetColumn(3);
		}
		public static bool operator !=(Matrix4x4 a, Matrix4x4 b) { return !(a == b); }
		public override bool Equals(object other) { return other is Matrix4x4 && this == (Matrix4x4)other; }
		public override int GetHashCode() { return GetColumn(0).GetHashCode() ^ GetColumn(1).GetHashCode() << 2 ^ GetColumn(2).GetHashCode() >> 2 ^ GetColumn(3).GetHashCode() >> 1; }
	}
}
