/*
 * Static helpers that build only the needed parts of a quaternion's rotation matrix from the 2·q
 * products. They also cover 2D rotation, angle wrapping, power-of-two rounding and random jitter.
 * Rand is a seeded xorshift generator with a lazily created shared instance. Its four state words
 * must be set through seed before values are drawn, and both constructors do so.
 */
using UnityEngine;

namespace Game.Utils
{
	public static class Math
	{
		/// <summary>
		/// Treats vec as (x, z) with y = 0 and applies the x and z rows of the rotation matrix. Any
		/// resulting y is dropped.
		/// </summary>
		public static Vector2 RotateXZ(Vector2 vec, Quaternion rot)
		{
			float x2 = rot.x * 2.0f;
			float y2 = rot.y * 2.0f;
			float z2 = rot.z * 2.0f;
			float xx2 = rot.x * x2;
			float yy2 = rot.y * y2;
			float zz2 = rot.z * z2;
			float xz2 = rot.x * z2;
			float wy2 = rot.w * y2;
			return new Vector2
			(
				(1.0f - (yy2 + zz2)) * vec.x + (xz2 + wy2) * vec.y,
				(xz2 - wy2) * vec.x + (1.0f - (xx2 + yy2)) * vec.y
				);
		}

		/// <summary>
		/// Uses the transposed matrix, where only the w terms flip sign. This inverts the rotation
		/// only for a unit quaternion.
		/// </summary>
		public static Vector2 InverseRotateXZ(Vector2 vec, Quaternion rot)
		{
			float x2 = rot.x * 2.0f;
			float y2 = rot.y * 2.0f;
			float z2 = rot.z * 2.0f;
			float xx2 = rot.x * x2;
			float yy2 = rot.y * y2;
			float zz2 = rot.z * z2;
			float xz2 = rot.x * z2;
			float wy2 = rot.w * y2;
			return new Vector2
			(
				(1.0f - (yy2 + zz2)) * vec.x + (xz2 - wy2) * vec.y,
				(xz2 + wy2) * vec.x + (1.0f - (xx2 + yy2)) * vec.y
				);
		}

		/// <summary>
		/// The x component of RotateXZ alone.
		/// </summary>
		public static float RotateX(Vector2 vec, Quaternion rot)
		{
			float y2 = rot.y * 2.0f, z2 = rot.z * 2.0f, yy2 = rot.y * y2, zz2 = rot.z * z2;
			float xz2 = rot.x * z2, wy2 = rot.w * y2;
			return (1.0f - (yy2 + zz2)) * vec.x + (xz2 + wy2) * vec.y;
		}

		/// <summary>
		/// The x and z components of rot applied to (0, 0, 1).
		/// </summary>
		public static Vector2 RotateForwardXZ(Quaternion rot)
		{
			float x2 = rot.x * 2.0f, y2 = rot.y * 2.0f, z2 = rot.z * 2.0f;
			float xx2 = rot.x * x2, yy2 = rot.y * y2;
			float xz2 = rot.x * z2, wy2 = rot.w * y2;
			return new Vector2(
				(xz2 + wy2),
				1.0f - (xx2 + yy2)
				);
		}

		public static Vector2 InverseRotateForwardXZ(Quaternion rot)
		{
			float x2 = rot.x * 2.0f, y2 = rot.y * 2.0f, z2 = rot.z * 2.0f;
			float xx2 = rot.x * x2, yy2 = rot.y * y2;
			float xz2 = rot.x * z2, wy2 = rot.w * y2;
			return new Vector2
			(
				xz2 - wy2,
				1.0f - (xx2 + yy2)
				);
		}

		/// <summary>
		/// The third matrix column, which is rot applied to (0, 0, 1).
		/// </summary>
		public static Vector3 RotateForward(Quaternion rot)
		{
			float x2 = rot.x * 2.0f, y2 = rot.y * 2.0f, z2 = rot.z * 2.0f;
			float xx2 = rot.x * x2, yy2 = rot.y * y2;
			float xz2 = rot.x * z2, yz2 = rot.y * z2;
			float wx2 = rot.w * x2, wy2 = rot.w * y2;
			return new Vector3(
				xz2 + wy2,
				yz2 - wx2,
				1.0f - (xx2 + yy2)
				);
		}

		/// <summary>
		/// The second matrix column, which is rot applied to (0, 1, 0).
		/// </summary>
		public static Vector3 RotateUp(Quaternion rot)
		{
			float x2 = rot.x * 2.0f, y2 = rot.y * 2.0f, z2 = rot.z * 2.0f;
			float xx2 = rot.x * x2, xy2 = rot.x * y2, yz2 = rot.y * z2;
			float zz2 = rot.z * z2, wx2 = rot.w * x2, wz2 = rot.w * z2;
			return new Vector3(
				xy2 - wz2,
				1.0f - (xx2 + zz2),
				yz2 + wx2
				);
		}

		/// <summary>
		/// The angle is in degrees and is halved, because the quaternion stores sin and cos of half
		/// the angle. For example, 90 gives (0, 0.7071, 0, 0.7071).
		/// </summary>
		public static Quaternion RotationAroundY(float angle)
		{
			angle *= Mathf.Deg2Rad / 2;
			return new Quaternion(0, Mathf.Sin(angle), 0, Mathf.Cos(angle));
		}

		public static Quaternion RotationAroundX(float angle)
		{
			angle *= Mathf.Deg2Rad / 2;
			return new Quaternion(Mathf.Sin(angle), 0, 0, Mathf.Cos(angle));
		}

		public static Quaternion RotationAroundZ(float angle)
		{
			angle *= Mathf.Deg2Rad / 2;
			return new Quaternion(0, 0, Mathf.Sin(angle), Mathf.Cos(angle));
		}

		/// <summary>
		/// A counter-clockwise rotation from the given cosine and sine. For example, (1, 0) with
		/// cos 0 and sin 1 gives (0, 1).
		/// </summary>
		public static Vector2 Rotate(Vector2 vec, float cosA, float sinA)
		{
			return new Vector2(
				vec.x * cosA - vec.y * sinA,
				vec.y * cosA + vec.x * sinA);
		}

		/// <summary>
		/// yBasis is read as (sin, cos) of the direction the local y axis maps to. For example,
		/// yBasis (1, 0) turns (0, 1) into (1, 0); InverseRotate undoes this.
		/// </summary>
		public static Vector2 Rotate(Vector2 vec, Vector2 yBasis)
		{
			return new Vector2(
				vec.x * yBasis.y + vec.y * yBasis.x,
				vec.y * yBasis.y - vec.x * yBasis.x);
		}

		public static Vector2 InverseRotate(Vector2 vec, Vector2 yBasis)
		{
			return new Vector2(
				vec.x * yBasis.y - vec.y * yBasis.x,
				vec.y * yBasis.y + vec.x * yBasis.x);
		}

		/// <summary>
		/// The sign is the negative of u.x·v.y − u.y·v.x. For u (1, 0) and v (0, −1) it returns 1.
		/// </summary>
		public static float Cross(Vector2 u, Vector2 v)
		{
			return u.y * v.x - u.x * v.y;
		}

		/// <summary>
		/// At most one 360 shift is applied, so only inputs in [−540, 540] end in [−180, 180]. For
		/// example, 200 gives −160.
		/// </summary>
		public static float NormalizeAngle(float value)
		{
			if (value < -180.0f) return value + 360.0f;
			else if (180.0f < value) return value - 360.0f;
			else return value;
		}

		public static int NormalizeAngle(int value)
		{
			if (value < -180) return value + 360;
			else if (180 < value) return value - 360;
			else return value;
		}

		/// <summary>
		/// The decrement keeps exact powers unchanged, the shifts copy the top bit into every lower
		/// bit, and the increment carries up. So 5 → 4 → 7 → 8, while 8 stays 8. Both 0 and inputs
		/// above 2^31 wrap to 0.
		/// </summary>
		public static uint Round32ToNextPowerOfTwo(uint value)
		{
			value--;
			value |= value >> 1;
			value |= value >> 2;
			value |= value >> 4;
			value |= value >> 8;
			value |= value >> 16;
			value++;
			return value;
		}

		/// <summary>
		/// Only 16 bits are filled, so the result is a power of two only for inputs up to 65536.
		/// </summary>
		public static uint Round16ToNextPowerOfTwo(uint value)
		{
			value--;
			value |= value >> 1;
			value |= value >> 2;
			value |= value >> 4;
			value |= value >> 8;
			value++;
			return value;
		}

		/// <summary>
		/// Each component moves by a uniform offset in [−dispersion/2, dispersion/2].
		/// </summary>
		public static Vector3 AddDispersion(Vector3 vector, float dispersion)
		{
			float halfDispersion = dispersion * 0.5f;
			return new Vector3(
				vector.x + Random.value * dispersion - halfDispersion,
				vector.y + Random.value * dispersion - halfDispersion,
				vector.z + Random.value * dispersion - halfDispersion);
		}

		public static void AddDispersion(ref Vector3 vector, float dispersion)
		{
			float halfDispersion = dispersion * 0.5f;
			vector.x += Random.value * dispersion - halfDispersion;
			vector.y += Random.value * dispersion - halfDispersion;
			vector.z += Random.value * dispersion - halfDispersion;
		}
	}

	public class Rand
	{
		/// <summary>
		/// The xorshift state. _x doubles as the value the seed getter returns.
		/// </summary>
		uint _x, _y, _z, _w;

		private static Rand _instance;

		public Rand(uint seed)
		{
			this.seed = seed;
		}

		public Rand()
			: this(0)
		{
		}

		public static Rand instance
		{
			get
			{
				if (_instance == null)
					_instance = new Rand();
				return _instance;
			}
		}

		public uint uintValue
		{
			get
			{
				// Use Marsaglia xorshift algorithm to get next integer value
				var t = _x ^ (_x << 11);
				_x = _y;
				_y = _z;
				_z = _w;
				return _w = _w ^ (_w >> 19) ^ (t ^ (t >> 8));
			}
		}

		public static float GetFloatValue(uint value)
		{
			// Keeps the low 23 bits and divides by their maximum, giving a value in [0, 1]
			// inclusive.
			return (value & 0x7fffff) * (1.0f / 0x7fffff);
		}

		public float floatValue
		{
			get { return GetFloatValue(uintValue); }
		}

		public uint seed
		{
			// This returns the current first state word, which changes with every draw, so it
			// matches the seed only before the first value is taken.
			get { return _x; }
			set
			{
				_x = value;
				// Each word comes from the previous one by a multiply-add that wraps in uint, so a
				// seed of 0 still yields a nonzero _y of 1.
				_y = _x * 1812433253 + 1;
				_z = _y * 1812433253 + 1;
				_w = _z * 1812433253 + 1;
			}
		}
	}
}
