// Stand-in for the Unity engine: vectors, quaternions, colours, rectangles and Mathf.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float _x, float _y)
		{
			x = _x;
			y = _y;
		}

		public static Vector2 zero { get { return new Vector2(0.0f, 0.0f); } }

		public float sqrMagnitude { get { return x * x + y * y; } }

		public static implicit operator Vector2(Vector3 _v) { return new Vector2(_v.x, _v.y); }
	}

	[Serializable]
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float _x, float _y, float _z)
		{
			x = _x;
			y = _y;
			z = _z;
		}

		public static Vector3 zero { get { return new Vector3(0.0f, 0.0f, 0.0f); } }
		public static Vector3 one { get { return new Vector3(1.0f, 1.0f, 1.0f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }

		public static float Distance(Vector3 _a, Vector3 _b)
		{
			return (_a - _b).magnitude;
		}

		public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t)
		{
			return _a + (_b - _a) * Mathf.Clamp01(_t);
		}

		public static Vector3 Scale(Vector3 _a, Vector3 _b)
		{
			return new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z);
		}

		public static Vector3 operator +(Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
		public static Vector3 operator -(Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
		public static Vector3 operator -(Vector3 _a) { return new Vector3(-_a.x, -_a.y, -_a.z); }
		public static Vector3 operator *(Vector3 _a, float _d) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
		public static Vector3 operator *(float _d, Vector3 _a) { return _a * _d; }
	}

	[Serializable]
	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float _x, float _y, float _z, float _w)
		{
			x = _x;
			y = _y;
			z = _z;
			w = _w;
		}

		public static implicit operator Vector4(Vector3 _v) { return new Vector4(_v.x, _v.y, _v.z, 0.0f); }
		public static implicit operator Vector3(Vector4 _v) { return new Vector3(_v.x, _v.y, _v.z); }

		public static Vector4 operator +(Vector4 _a, Vector4 _b) { return new Vector4(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z, _a.w + _b.w); }
		public static Vector4 operator -(Vector4 _a, Vector4 _b) { return new Vector4(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z, _a.w - _b.w); }
	}

	/// <summary>
	/// Euler angles in degrees are applied z first, then x, then y, as Unity does.
	/// </summary>
	[Serializable]
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float _x, float _y, float _z, float _w)
		{
			x = _x;
			y = _y;
			z = _z;
			w = _w;
		}

		public static Quaternion identity { get { return new Quaternion(0.0f, 0.0f, 0.0f, 1.0f); } }

		public static Quaternion Euler(float _x, float _y, float _z)
		{
			float half = Mathf.Deg2Rad * 0.5f;
			Quaternion qx = new Quaternion(Mathf.Sin(_x * half), 0.0f, 0.0f, Mathf.Cos(_x * half));
			Quaternion qy = new Quaternion(0.0f, Mathf.Sin(_y * half), 0.0f, Mathf.Cos(_y * half));
			Quaternion qz = new Quaternion(0.0f, 0.0f, Mathf.Sin(_z * half), Mathf.Cos(_z * half));
			return qy * qx * qz;
		}

		public static Quaternion Euler(Vector3 _euler)
		{
			return Euler(_euler.x, _euler.y, _euler.z);
		}

		/// <summary>
		/// Each angle in 0 .. 360.
		/// </summary>
		public Vector3 eulerAngles
		{
			get
			{
				// Entries of the rotation matrix Ry * Rx * Rz.
				float m02 = 2.0f * (x * z + w * y);
				float m12 = 2.0f * (y * z - w * x);
				float m22 = 1.0f - 2.0f * (x * x + y * y);
				float m10 = 2.0f * (x * y + w * z);
				float m11 = 1.0f - 2.0f * (x * x + z * z);
				float angle_x = (float)Math.Asin(Mathf.Clamp(-m12, -1.0f, 1.0f));
				float angle_y;
				float angle_z;
				if (Math.Abs(m12) < 0.99999f)
				{
					angle_y = Mathf.Atan2(m02, m22);
					angle_z = Mathf.Atan2(m10, m11);
				}
				else
				{
					// Gimbal lock: z is taken as 0 and y carries the whole turn.
					float m00 = 1.0f - 2.0f * (y * y + z * z);
					float m20 = 2.0f * (x * z - w * y);
					angle_y = Mathf.Atan2(-m20, m00);
					angle_z = 0.0f;
				}
				return new Vector3(Mathf.Repeat(angle_x * Mathf.Rad2Deg, 360.0f), Mathf.Repeat(angle_y * Mathf.Rad2Deg, 360.0f), Mathf.Repeat(angle_z * Mathf.Rad2Deg, 360.0f));
			}
		}

		public static Quaternion Inverse(Quaternion _q)
		{
			return new Quaternion(-_q.x, -_q.y, -_q.z, _q.w);
		}

		public static Quaternion operator *(Quaternion _a, Quaternion _b)
		{
			return new Quaternion(
				_a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
				_a.w * _b.y + _a.y * _b.w + _a.z * _b.x - _a.x * _b.z,
				_a.w * _b.z + _a.z * _b.w + _a.x * _b.y - _a.y * _b.x,
				_a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);
		}

		public static Vector3 operator *(Quaternion _q, Vector3 _v)
		{
			Quaternion p = _q * new Quaternion(_v.x, _v.y, _v.z, 0.0f) * Inverse(_q);
			return new Vector3(p.x, p.y, p.z);
		}
	}

	[Serializable]
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float _r, float _g, float _b, float _a)
		{
			r = _r;
			g = _g;
			b = _b;
			a = _a;
		}

		public static Color white { get { return new Color(1.0f, 1.0f, 1.0f, 1.0f); } }
		public static Color black { get { return new Color(0.0f, 0.0f, 0.0f, 1.0f); } }
		public static Color green { get { return new Color(0.0f, 1.0f, 0.0f, 1.0f); } }

		public static Color Lerp(Color _a, Color _b, float _t)
		{
			_t = Mathf.Clamp01(_t);
			return new Color(_a.r + (_b.r - _a.r) * _t, _a.g + (_b.g - _a.g) * _t, _a.b + (_b.b - _a.b) * _t, _a.a + (_b.a - _a.a) * _t);
		}
	}

	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float _x, float _y, float _width, float _height)
		{
			x = _x;
			y = _y;
			width = _width;
			height = _height;
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180.0f;
		public const float Rad2Deg = 180.0f / PI;

		public static float Abs(float _f) { return Math.Abs(_f); }
		public static float Sin(float _f) { return (float)Math.Sin(_f); }
		public static float Cos(float _f) { return (float)Math.Cos(_f); }
		public static float Atan2(float _y, float _x) { return (float)Math.Atan2(_y, _x); }
		public static float Exp(float _power) { return (float)Math.Exp(_power); }
		public static float Pow(float _f, float _p) { return (float)Math.Pow(_f, _p); }
		public static int CeilToInt(float _f) { return (int)Math.Ceiling(_f); }
		public static int FloorToInt(float _f) { return (int)Math.Floor(_f); }
		public static int Min(int _a, int _b) { return Math.Min(_a, _b); }
		public static float Min(float _a, float _b) { return Math.Min(_a, _b); }
		public static int Max(int _a, int _b) { return Math.Max(_a, _b); }
		public static float Max(float _a, float _b) { return Math.Max(_a, _b); }

		public static float Max(params float[] _values)
		{
			// An empty array throws here, unlike Unity's Mathf.Max, which returns 0 when given no
			// values.
			float result = _values[0];
			foreach (float value in _values)
			{
				result = Math.Max(result, value);
			}
			return result;
		}

		/// <summary>
		/// 1 for zero, as Unity's.
		/// </summary>
		public static float Sign(float _f)
		{
			return _f >= 0.0f ? 1.0f : -1.0f;
		}

		public static float Clamp(float _value, float _min, float _max)
		{
			return _value < _min ? _min : (_value > _max ? _max : _value);
		}

		public static float Clamp01(float _value)
		{
			return Clamp(_value, 0.0f, 1.0f);
		}

		public static float Lerp(float _a, float _b, float _t)
		{
			return _a + (_b - _a) * Clamp01(_t);
		}

		public static float Repeat(float _t, float _length)
		{
			return Clamp(_t - (float)Math.Floor(_t / _length) * _length, 0.0f, _length);
		}

		/// <summary>
		/// The shortest turn from _current to _target, in -180 .. 180.
		/// </summary>
		public static float DeltaAngle(float _current, float _target)
		{
			float delta = Repeat(_target - _current, 360.0f);
			return delta > 180.0f ? delta - 360.0f : delta;
		}

		public static float LerpAngle(float _a, float _b, float _t)
		{
			return _a + DeltaAngle(_a, _b) * Clamp01(_t);
		}

		/// <summary>
		/// 2D gradient noise, smooth and about 0 .. 1; 0.5 on whole coordinates.
		/// </summary>
		public static float PerlinNoise(float _x, float _y)
		{
			int x0 = FloorToInt(_x);
			int y0 = FloorToInt(_y);
			float fx = _x - x0;
			float fy = _y - y0;
			float u = Fade(fx);
			float v = Fade(fy);
			float bottom = Lerp(Gradient(x0, y0, fx, fy), Gradient(x0 + 1, y0, fx - 1.0f, fy), u);
			float top = Lerp(Gradient(x0, y0 + 1, fx, fy - 1.0f), Gradient(x0 + 1, y0 + 1, fx - 1.0f, fy - 1.0f), u);
			// The result is clamped into 0 .. 1, whereas Unity's noise may come out slightly below
			// 0 or above 1. The lattice gradients come from this stub's own hash, so the same
			// coordinates give other values than Unity's.
			return Clamp01(0.5f + 0.5f * Lerp(bottom, top, v));
		}

		private static float Fade(float _t)
		{
			return _t * _t * _t * (_t * (_t * 6.0f - 15.0f) + 10.0f);
		}

		/// <summary>
		/// The dot product of the lattice point's pseudo-random gradient (one of eight directions) with the offset.
		/// </summary>
		private static float Gradient(int _ix, int _iy, float _dx, float _dy)
		{
			uint hash = unchecked((uint)_ix * 374761393u + (uint)_iy * 668265263u);
			hash = unchecked((hash ^ (hash >> 13)) * 1274126177u);
			hash ^= hash >> 16;
			switch (hash & 7)
			{
				case 0: return _dx + _dy;
				case 1: return _dx - _dy;
				case 2: return -_dx + _dy;
				case 3: return -_dx - _dy;
				case 4: return _dx;
				case 5: return -_dx;
				case 6: return _dy;
				default: return -_dy;
			}
		}
	}
}
