// Stand-in for the engine (UnityEngine): time, input, screen, device, settings storage, resources,
// the web request and the on-screen keyboard, as the scripts use them. The host sets what a device
// would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	public enum KeyCode
	{
		A,
		S,
		Escape,
	}

	public enum TouchPhase
	{
		Began,
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	/// <summary>
	/// What the host presses stays down for one frame.
	/// </summary>
	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static bool mouseDown;
		internal static readonly List<Touch> touches = new List<Touch>();

		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get { return touches.Count; } }

		public static bool GetKeyDown(KeyCode _Key) { return keysDown.Contains(_Key); }
		public static bool GetMouseButtonDown(int _Button) { return _Button == 0 && mouseDown; }
		public static Touch GetTouch(int _Index) { return touches[_Index]; }
	}

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; internal set; }
		public static string deviceName { get; internal set; }
	}

	public static class Application
	{
		internal static bool quitting;

		public static string loadedLevelName { get { return "Scene"; } }

		public static void Quit()
		{
			quitting = true;
		}
	}

	public static class Debug
	{
		public static void Log(object _Message)
		{
			Console.WriteLine(_Message);
		}

		public static void LogError(object _Message)
		{
			Console.WriteLine("Error: " + _Message);
		}
	}

	/// <summary>
	/// Kept in a JSON file, written at each change, so values outlive a run. A missing key reads 0
	/// or "".
	/// </summary>
	public static class PlayerPrefs
	{
		internal static string path = "PlayerPrefs.json";
		static Dictionary<string, JsonElement> values;

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		public static float GetFloat(string _Key)
		{
			return Values.TryGetValue(_Key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : 0;
		}

		public static string GetString(string _Key)
		{
			return Values.TryGetValue(_Key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : string.Empty;
		}

		public static void SetFloat(string _Key, float _Value) { Set(_Key, JsonSerializer.SerializeToElement(_Value)); }
		public static void SetString(string _Key, string _Value) { Set(_Key, JsonSerializer.SerializeToElement(_Value)); }

		static void Set(string _Key, JsonElement _Value)
		{
			Values[_Key] = _Value;
			File.WriteAllText(path, JsonSerializer.Serialize(Values));
		}
	}

	/// <summary>
	/// Hands out what the host registered under a path, else null.
	/// </summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		public static Object Load(string _Path)
		{
			return registered.TryGetValue(_Path, out Object found) ? found : null;
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float _Seconds)
		{
			seconds = _Seconds;
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string _FieldName, string _Value)
		{
			fields.Add(new KeyValuePair<string, string>(_FieldName, _Value));
		}
	}

	/// <summary>
	/// POSTs the form (form-urlencoded) when made and is done when made: text is the body, error is
	/// null on success and a message otherwise.
	/// </summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		public readonly string text = string.Empty;
		public readonly string error;

		public WWW(string _Url, WWWForm _Form)
		{
			try
			{
				HttpResponseMessage response = client.PostAsync(_Url, new FormUrlEncodedContent(_Form.fields)).Result;
				text = response.Content.ReadAsStringAsync().Result;
				if (!response.IsSuccessStatusCode)
				{
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
			}
		}
	}

	/// <summary>
	/// The host types into the open keyboard and closes it.
	/// </summary>
	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard opened;

		public string text;
		public bool done;

		public static TouchScreenKeyboard Open(string _Text)
		{
			opened = new TouchScreenKeyboard { text = _Text };
			return opened;
		}
	}
}
