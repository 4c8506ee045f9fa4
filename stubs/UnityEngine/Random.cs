// Stand-in for Unity's engine: Random (deterministic, one fixed-seed generator).
using System;

namespace UnityEngine {
	public static class Random {
		/// <summary>
		/// This starts from seed 0, so each run repeats; numbers for any seed won't match Unity's
		/// generator.
		/// </summary>
		static System.Random s_Rng = new System.Random(0);

		public static void InitState(int seed) { s_Rng = new System.Random(seed); }

		// Next() is in [0, int.MaxValue - 1], so this spans [0, 1] inclusive.
		public static float value { get { return (float)(s_Rng.Next() / (double)(int.MaxValue - 1)); } }
		public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static Vector3 onUnitSphere {
			get {
				float z = Range(-1f, 1f), phi = value * 2f * Mathf.PI, r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3(r * (float)Math.Cos(phi), r * (float)Math.Sin(phi), z);
			}
		}
		public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Cbrt(value); } }
	}
}
