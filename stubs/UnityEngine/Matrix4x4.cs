// Stand-in for Unity's engine: Matrix4x4 (column vectors; indexer is [row, column]).
using System;

namespace UnityEngine {
	/// <summary>
	/// A 4x4 float matrix kept as sixteen named fields that the indexer maps in row + column * 4
	/// order. Transpose, product and inverse read and write through that indexer, while TRS and the
	/// point and vector products use the fields directly.
	/// </summary>
	[Serializable]
	public struct Matrix4x4 {
		public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

		public float this[int row, int column] {
			get {
				switch (row + column * 4) {
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set {
				switch (row + column * 4) {
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }
		public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; } }

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
			float x = q.x, y = q.y, z = q.z, w = q.w;
			return new Matrix4x4 {
				m00 = (1f - 2f * (y * y + z * z)) * s.x, m01 = 2f * (x * y - w * z) * s.y, m02 = 2f * (x * z + w * y) * s.z, m03 = pos.x,
				m10 = 2f * (x * y + w * z) * s.x, m11 = (1f - 2f * (x * x + z * z)) * s.y, m12 = 2f * (y * z - w * x) * s.z, m13 = pos.y,
				m20 = 2f * (x * z - w * y) * s.x, m21 = 2f * (y * z + w * x) * s.y, m22 = (1f - 2f * (x * x + y * y)) * s.z, m23 = pos.z,
				m33 = 1f
			};
		}

		public Matrix4x4 transpose {
			get {
				Matrix4x4 r = new Matrix4x4();
				for (int i = 0; i < 4; i++)
					for (int j = 0; j < 4; j++) r[i, j] = this[j, i];
				return r;
			}
		}

		// General inverse by Gauss-Jordan elimination; a singular matrix gives zero.
		public Matrix4x4 inverse {
			get {
				Span<double> a = stackalloc double[32];
				for (int i = 0; i < 4; i++) {
					for (int j = 0; j < 4; j++) a[i * 8 + j] = this[i, j];
					a[i * 8 + 4 + i] = 1.0;
				}
				for (int c = 0; c < 4; c++) {
					int p = c;
					for (int i = c + 1; i < 4; i++) if (Math.Abs(a[i * 8 + c]) > Math.Abs(a[p * 8 + c])) p = i;
					if (Math.Abs(a[p * 8 + c]) < 1e-30) return zero;
					if (p != c) for (int j = 0; j < 8; j++) (a[p * 8 + j], a[c * 8 + j]) = (a[c * 8 + j], a[p * 8 + j]);
					double d = a[c * 8 + c];
					for (int j = 0; j < 8; j++) a[c * 8 + j] /= d;
					for (int i = 0; i < 4; i++) {
						if (i == c || a[i * 8 + c] == 0.0) continue;
						double f = a[i * 8 + c];
						for (int j = 0; j < 8; j++) a[i * 8 + j] -= f * a[c * 8 + j];
					}
				}
				Matrix4x4 r = new Matrix4x4();
				for (int i = 0; i < 4; i++)
					for (int j = 0; j < 4; j++) r[i, j] = (float)a[i * 8 + 4 + j];
				return r;
			}
		}

		public Vector3 MultiplyPoint(Vector3 v) {
			float w = 1f / (m30 * v.x + m31 * v.y + m32 * v.z + m33);
			return new Vector3(
				(m00 * v.x + m01 * v.y + m02 * v.z + m03) * w,
				(m10 * v.x + m11 * v.y + m12 * v.z + m13) * w,
				(m20 * v.x + m21 * v.y + m22 * v.z + m23) * w);
		}
		public Vector3 MultiplyPoint3x4(Vector3 v) {
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z + m03,
				m10 * v.x + m11 * v.y + m12 * v.z + m13,
				m20 * v.x + m21 * v.y + m22 * v.z + m23);
		}
		public Vector3 MultiplyVector(Vector3 v) {
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z);
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
			Matrix4x4 r = new Matrix4x4();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
			return r;
		}
	}
}
