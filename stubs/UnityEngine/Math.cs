// Stand-in for the engine (UnityEngine): the vector, rotation and random types the scripts use.
using System;
using Numerics = System.Numerics;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float _X, float _Y) { x = _X; y = _Y; }

		public static implicit operator Vector3(Vector2 _V) { return new Vector3(_V.x, _V.y, 0); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float _X, float _Y, float _Z) { x = _X; y = _Y; z = _Z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public static Vector3 operator +(Vector3 _A, Vector3 _B) { return new Vector3(_A.x + _B.x, _A.y + _B.y, _A.z + _B.z); }
		public static Vector3 operator -(Vector3 _A, Vector3 _B) { return new Vector3(_A.x - _B.x, _A.y - _B.y, _A.z - _B.z); }
		public static Vector3 operator *(Vector3 _A, float _D) { return new Vector3(_A.x * _D, _A.y * _D, _A.z * _D); }

		internal Numerics.Vector3 ToNumerics() { return new Numerics.Vector3(x, y, z); }
		internal static Vector3 From(Numerics.Vector3 _V) { return new Vector3(_V.X, _V.Y, _V.Z); }

		/// <summary>
		/// Turns _Current toward _Target by at most _MaxRadiansDelta and changes its length by at
		/// most _MaxMagnitudeDelta.
		/// </summary>
		public static Vector3 RotateTowards(Vector3 _Current, Vector3 _Target, float _MaxRadiansDelta, float _MaxMagnitudeDelta)
		{
			float from = _Current.magnitude, to = _Target.magnitude;
			float length = from + Math.Clamp(to - from, -_MaxMagnitudeDelta, _MaxMagnitudeDelta);
			Numerics.Vector3 axis = Numerics.Vector3.Cross(_Current.ToNumerics(), _Target.ToNumerics());
			// Exactly opposite directions only change the length here, whereas Unity still turns
			// the vector about a perpendicular axis.
			if (from == 0 || to == 0 || axis.Length() < 1e-6f)
			{
				return from == 0 ? _Current : _Current * (length / from);
			}
			float angle = (float)Math.Acos(Math.Clamp(Numerics.Vector3.Dot(_Current.ToNumerics(), _Target.ToNumerics()) / (from * to), -1f, 1f));
			Numerics.Quaternion turn = Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.Normalize(axis), Math.Min(angle, _MaxRadiansDelta));
			return From(Numerics.Vector3.Transform(_Current.ToNumerics(), turn)) * (length / from);
		}

		/// <summary>
		/// Prints each component in full, unlike Unity, which rounds each component to a few
		/// decimals.
		/// </summary>
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Quaternion
	{
		Numerics.Quaternion value;

		public static Quaternion identity { get { return new Quaternion { value = Numerics.Quaternion.Identity }; } }

		/// <summary>
		/// The rotation whose forward (z) axis points along _Forward, with y kept as near up as
		/// it can be. A zero vector gives identity.
		/// </summary>
		public static Quaternion LookRotation(Vector3 _Forward)
		{
			Numerics.Vector3 forward = _Forward.ToNumerics();
			if (forward.Length() < 1e-6f)
			{
				// A zero vector gives identity silently here, whereas Unity also gives identity
				// but logs a message.
				return identity;
			}
			forward = Numerics.Vector3.Normalize(forward);
			Numerics.Vector3 right = Numerics.Vector3.Cross(Numerics.Vector3.UnitY, forward);
			right = right.Length() < 1e-6f ? Numerics.Vector3.UnitX : Numerics.Vector3.Normalize(right);
			Numerics.Vector3 up = Numerics.Vector3.Cross(forward, right);
			Numerics.Matrix4x4 basis = new Numerics.Matrix4x4(right.X, right.Y, right.Z, 0, up.X, up.Y, up.Z, 0, forward.X, forward.Y, forward.Z, 0, 0, 0, 0, 1);
			return new Quaternion { value = Numerics.Quaternion.CreateFromRotationMatrix(basis) };
		}

		public static Vector3 operator *(Quaternion _Rotation, Vector3 _Point)
		{
			return Vector3.From(Numerics.Vector3.Transform(_Point.ToNumerics(), _Rotation.value));
		}
	}

	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		/// <summary>
		/// An int from _Min up to, not including, _Max.
		/// </summary>
		public static int Range(int _Min, int _Max)
		{
			return generator.Next(_Min, _Max);
		}
	}
}
