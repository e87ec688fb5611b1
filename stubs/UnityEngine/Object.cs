// Stand-in for the engine (UnityEngine), which is not in the project: the object model the scripts
// use. Written from what the scripts and the example host call; no physics or rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		/// <summary>
		/// As in the engine, a destroyed object compares equal to null.
		/// </summary>
		public static bool operator ==(Object _A, Object _B)
		{
			bool aIsNull = (object)_A == null || _A.destroyed;
			bool bIsNull = (object)_B == null || _B.destroyed;
			return aIsNull || bIsNull ? aIsNull && bIsNull : ReferenceEquals(_A, _B);
		}
		public static bool operator !=(Object _A, Object _B) { return !(_A == _B); }
		public override bool Equals(object _Other) { return ReferenceEquals(this, _Other); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object _Original)
		{
			if (_Original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			// Only a GameObject can be copied here, and passing a component throws
			// InvalidCastException; Unity instead copies that component's whole GameObject and
			// returns the copied component.
			GameObject original = (GameObject)_Original;
			Dictionary<object, object> copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Copy(original, null, copies);
			// Fields that point into the copied hierarchy are pointed at the copies.
			foreach (object clone in copies.Values)
			{
				if (clone is Component && !(clone is Transform))
				{
					for (Type t = clone.GetType(); t != typeof(Component); t = t.BaseType)
					{
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							object value = f.GetValue(clone);
							// Only fields that hold a copied object directly are repointed, so
							// references kept in lists or arrays still point at the original,
							// unlike Unity.
							if (value != null && copies.TryGetValue(value, out object mapped))
							{
								f.SetValue(clone, mapped);
							}
						}
					}
				}
			}
			copy.name = original.name + "(Clone)";
			copy.activeSelf = true;
			if (EngineLoop.loaded)
			{
				EngineLoop.SetEnabled(copy, true);
			}
			return copy;
		}

		public static Object Instantiate(Object _Original, Vector3 _Position, Quaternion _Rotation)
		{
			GameObject copy = (GameObject)Instantiate(_Original);
			copy.transform.position = _Position;
			copy.transform.rotation = _Rotation;
			return copy;
		}

		static GameObject Copy(GameObject _Source, Transform _Parent, Dictionary<object, object> _Copies)
		{
			GameObject go = new GameObject(_Source.name);
			go.tag = _Source.tag;
			go.activeSelf = _Source.activeSelf;
			go.transform.parent = _Parent;
			go.transform.position = _Source.transform.position;
			go.transform.rotation = _Source.transform.rotation;
			go.transform.localScale = _Source.transform.localScale;
			_Copies[_Source] = go;
			_Copies[_Source.transform] = go.transform;
			foreach (Component c in _Source.components)
			{
				if (!(c is Transform))
				{
					// MemberwiseClone copies every field, private and non-serialized ones too, and
					// shares list and array instances with the original; Unity copies only
					// serialized fields and gives the copy lists of its own.
					Component clone = (Component)c.MemberwiseClone();
					clone.gameObject = go;
					clone.awoken = clone.started = false;
					go.components.Add(clone);
					_Copies[c] = clone;
				}
			}
			foreach (Transform child in _Source.transform.children)
			{
				Copy(child.gameObject, go.transform, _Copies);
			}
			return go;
		}

		/// <summary>
		/// Removes the object at once; a GameObject goes with its children and components.
		/// </summary>
		public static void Destroy(Object _Obj)
		{
			if (_Obj == null)
			{
				return;
			}
			if (_Obj is Component component)
			{
				if (EngineLoop.loaded && component.gameObject.activeInHierarchy && component.enabled)
				{
					// No OnDestroy message is sent here for components or GameObjects, unlike
					// Unity. Unity also waits until the end of the frame to destroy.
					EngineLoop.Send(component, "OnDisable");
				}
				component.gameObject.components.Remove(component);
				component.destroyed = true;
				return;
			}
			GameObject go = (GameObject)_Obj;
			if (EngineLoop.loaded && go.activeInHierarchy)
			{
				EngineLoop.SetEnabled(go, false);
			}
			go.transform.parent = null;
			EngineLoop.Forget(go);
		}

		public static void DontDestroyOnLoad(Object _Target)
		{
			// One scene only: nothing is unloaded, so nothing needs keeping apart.
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string _Name)
		{
			name = _Name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			EngineLoop.objects.Add(this);
		}

		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public GameObject gameObject { get { return this; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public void SetActive(bool _Value)
		{
			bool wasActive = activeInHierarchy;
			activeSelf = _Value;
			if (EngineLoop.loaded && wasActive != activeInHierarchy)
			{
				EngineLoop.SetEnabled(this, _Value);
			}
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
			{
				if (c is T found)
				{
					return found;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type _Type)
		{
			Component c = (Component)Activator.CreateInstance(_Type);
			c.gameObject = this;
			components.Add(c);
			if (EngineLoop.loaded && activeInHierarchy)
			{
				EngineLoop.Enable(c);
			}
			return c;
		}

		/// <summary>
		/// Calls the named method on every component that has it, private ones too.
		/// </summary>
		public void SendMessage(string _MethodName, object _Value)
		{
			// A component without the method is skipped silently, while Unity logs an error by
			// default when a message finds no receiver. The first method with a matching name and
			// argument count is taken, whatever its parameter types.
			foreach (Component c in components.ToArray())
			{
				EngineLoop.Send(c, _MethodName, _Value);
			}
		}

		public static GameObject Find(string _Name)
		{
			foreach (GameObject go in EngineLoop.objects)
			{
				// Only the whole name is matched; Unity also accepts a path of names joined by
				// slashes.
				if (go.name == _Name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string _Tag)
		{
			return EngineLoop.objects.FindAll(go => go.tag == _Tag && go.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		internal bool awoken, started;

		public bool enabled = true;
		public GameObject gameObject { get; internal set; }
		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}
		public string tag { get { return gameObject.tag; } }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		/// <summary>
		/// Position and rotation are stored on each object and do not follow the parent, while in
		/// Unity moving a parent moves its children.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (parentTransform != null)
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null)
				{
					value.children.Add(this);
				}
			}
		}
		public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }
		public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }

		public void LookAt(Vector3 _WorldPosition)
		{
			rotation = Quaternion.LookRotation(_WorldPosition - position);
		}
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator _Routine)
		{
			EngineLoop.StartCoroutine(this, _Routine);
		}
	}

	/// <summary>
	/// The engine's player loop, driven by the host: loading the scene, frames, messages and
	/// coroutines.
	/// </summary>
	internal static class EngineLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static bool loaded;
		static int frameCount;
		static readonly List<Routine> routines = new List<Routine>();

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float resumeAt;
			public int frame;
		}

		/// <summary>
		/// Awake then OnEnable for every component of every active object, in order.
		/// </summary>
		internal static void Load()
		{
			loaded = true;
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null && go.activeSelf)
				{
					SetEnabled(go, true);
				}
			}
		}

		internal static void SetEnabled(GameObject _Go, bool _Enabled)
		{
			foreach (Component c in _Go.components.ToArray())
			{
				if (_Enabled)
				{
					Enable(c);
				}
				else if (c.enabled)
				{
					Send(c, "OnDisable");
				}
			}
			foreach (Transform child in _Go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf)
				{
					SetEnabled(child.gameObject, _Enabled);
				}
			}
		}

		internal static void Enable(Component _Component)
		{
			if (!_Component.awoken)
			{
				_Component.awoken = true;
				Send(_Component, "Awake");
			}
			if (_Component.enabled)
			{
				Send(_Component, "OnEnable");
			}
		}

		internal static void Forget(GameObject _Go)
		{
			_Go.destroyed = true;
			objects.Remove(_Go);
			foreach (Component c in _Go.components)
			{
				c.destroyed = true;
			}
			foreach (Transform child in _Go.transform.children)
			{
				Forget(child.gameObject);
			}
		}

		/// <summary>
		/// Start once before a behaviour's first Update, then Update, then the coroutines that are
		/// due.
		/// </summary>
		internal static void Frame(float _DeltaTime)
		{
			frameCount++;
			Time.deltaTime = _DeltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			List<Component> live = new List<Component>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.activeInHierarchy)
				{
					live.AddRange(go.components.FindAll(c => c is MonoBehaviour && c.enabled));
				}
			}
			foreach (Component c in live)
			{
				if (c != null && !c.started)
				{
					c.started = true;
					Send(c, "Start");
				}
			}
			foreach (Component c in live)
			{
				if (c != null && c.gameObject.activeInHierarchy)
				{
					Send(c, "Update");
				}
			}
			foreach (Routine r in routines.ToArray())
			{
				if (r.owner == null)
				{
					routines.Remove(r);
				}
				else if (r.frame < frameCount && Time.time >= r.resumeAt)
				{
					Step(r);
				}
			}
		}

		internal static void StartCoroutine(MonoBehaviour _Owner, IEnumerator _Body)
		{
			Routine r = new Routine { owner = _Owner, body = _Body };
			routines.Add(r);
			Step(r);
		}

		/// <summary>
		/// Runs to the next yield: WaitForSeconds resumes after that much game time, anything else
		/// (null, a finished WWW) in the next frame.
		/// </summary>
		static void Step(Routine _Routine)
		{
			_Routine.frame = frameCount;
			bool more = false;
			try
			{
				more = _Routine.body.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
			if (!more)
			{
				routines.Remove(_Routine);
				return;
			}
			WaitForSeconds wait = _Routine.body.Current as WaitForSeconds;
			_Routine.resumeAt = wait == null ? 0 : Time.time + wait.seconds;
		}

		/// <summary>
		/// Calls a message by name on one component; an exception is printed and play goes on.
		/// </summary>
		internal static object Send(Component _Target, string _Method, params object[] _Args)
		{
			for (Type t = _Target.GetType(); t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == _Method && m.GetParameters().Length == _Args.Length)
					{
						return Invoke(_Target, m, _Args);
					}
				}
			}
			return null;
		}

		internal static object Invoke(object _Target, MethodInfo _Method, object[] _Args)
		{
			try
			{
				return _Method.Invoke(_Target, _Args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
				return null;
			}
		}
	}
}
