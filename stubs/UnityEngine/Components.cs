// Stand-in for the engine (UnityEngine): the built-in components and assets the scripts use. They
// keep the state the scripts set; there is no physics, rendering, animation or sound output.
using System;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;

		/// <summary>
		/// One physics step of a continuous force on a body of mass 1.
		/// </summary>
		public void AddForce(Vector3 _Force)
		{
			velocity = velocity + _Force * 0.02f;
		}
	}

	public class Collider : Component
	{
	}

	public class SphereCollider : Collider
	{
	}

	public class BoxCollider : Collider
	{
	}

	public class Camera : Component
	{
		/// <summary>
		/// A plain linear map: the screen's centre is the world's origin, 100 pixels a unit.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 _Position)
		{
			return new Vector3((_Position.x - Screen.width / 2f) / 100f, (_Position.y - Screen.height / 2f) / 100f, _Position.z);
		}
	}

	public class AudioClip : Object
	{
		public readonly float length;

		internal AudioClip(string _Name, float _Length)
		{
			name = _Name;
			length = _Length;
		}
	}

	/// <summary>
	/// Plays for the clip's length in game time; Play prints what it plays.
	/// </summary>
	public class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1;
		float endTime = -1;

		public bool isPlaying { get { return Time.time < endTime; } }

		public void Play()
		{
			endTime = Time.time + clip.length;
			Console.WriteLine("Sound: " + clip.name + " at volume " + volume);
		}

		public void Stop()
		{
			endTime = -1;
		}
	}

	public class Animator : Component
	{
		internal string state;

		public void Play(string _StateName)
		{
			state = _StateName;
		}
	}

	public class GUIText : Component
	{
		public string text = string.Empty;
	}

	public class Material : Object
	{
	}

	public class AnimationClip : Object
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}
}
