// The start: does the engine's part for the game's scripts. It builds the scene they look up, with
// its Inspector values and blank placeholder art and sounds, loads it, then runs frames and reads
// commands from standard input (see README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Length in seconds of each simulated frame; Frames divides a wait by it, so 0.1 s gives 5
	/// frames, and every command except wait and show ends with one such frame.
	/// </summary>
	const float frameTime = 0.02f;
	/// <summary>
	/// Every object made by Make, keyed by its name, so later lines can wire references and parents
	/// by name; a repeated name replaces the earlier entry, and Make looks parents up here, so a
	/// parent must be made before its children.
	/// </summary>
	static readonly Dictionary<string, GameObject> scene = new Dictionary<string, GameObject>();

	/// <summary>
	/// The default is used only when the variable is unset; a variable that is set but empty comes
	/// back as it is.
	/// </summary>
	static string Setting(string _Name, string _Default)
	{
		return Environment.GetEnvironmentVariable(_Name) ?? _Default;
	}

	public static void Main()
	{
		// The value is split at 'x', so "1024x600" gives width 1024 and height 600; a value
		// without 'x' or with a non-numeric part throws here, before anything is built.
		string[] screenSize = Setting("SCREEN_SIZE", "800x480").Split('x');
		Screen.width = int.Parse(screenSize[0]);
		Screen.height = int.Parse(screenSize[1]);
		PlayerPrefs.path = Setting("PLAYERPREFS", "PlayerPrefs.json");
		BuildScene();
		// The event printers are attached before the scene is loaded and played, so that events
		// raised from then on are printed.
		PrintEvents(typeof(SC_DataBaseKit));
		PrintEvents(typeof(FacebookKit));
		EngineLoop.Load();
		// The first moments of play, so that what the scripts fetch at start is in.
		Frames(0.1f);
		string line;
		// Input ends at end of stream, at a line reading quit (surrounding spaces ignored), or
		// once Application.quitting is set; each line is split into at most four words, the last
		// keeping any further spaces, e.g. "call X M 1 2" gives call, X, M and "1 2".
		while (!Application.quitting && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			try
			{
				Run(line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries));
			}
			catch (Exception e)
			{
				// A failing command, such as a bad number, an unknown key name or a missing word,
				// only prints its message, and the loop goes on with the next line.
				Console.WriteLine("Error: " + e.Message);
			}
		}
	}

	#region Scene
	/// <summary>
	/// A parent name not yet in scene throws KeyNotFoundException; components are added in the
	/// order given, and the object is recorded under its name last.
	/// </summary>
	static GameObject Make(string _Name, string _Parent, string _Tag, params Type[] _Components)
	{
		GameObject go = new GameObject(_Name);
		go.tag = _Tag;
		if (_Parent != null)
		{
			go.transform.parent = scene[_Parent].transform;
		}
		foreach (Type t in _Components)
		{
			go.AddComponent(t);
		}
		scene[_Name] = go;
		return go;
	}

	/// <summary>
	/// Objects the GUI manager registers: each under the name the scripts use, tagged UnityObjects.
	/// </summary>
	static void Gui(string _Parent, Type[] _Components, params string[] _Names)
	{
		foreach (string name in _Names)
		{
			Make(name, _Parent, "UnityObjects", _Components);
		}
	}

	/// <summary>
	/// A prefab is kept inactive, out of play; its copies are made active.
	/// </summary>
	static GameObject Prefab(string _Name, string _Tag, params Type[] _Components)
	{
		GameObject go = Make(_Name, null, _Tag, _Components);
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Two-digit names over the inclusive range, e.g. ("Explosion", 0, 9) gives Explosion00 to
	/// Explosion09 and ("ScoreName", 1, 10) gives ScoreName01 to ScoreName10.
	/// </summary>
	static string[] Numbered(string _Prefix, int _From, int _To)
	{
		return Enumerable.Range(_From, _To - _From + 1).Select(i => _Prefix + i.ToString("00")).ToArray();
	}

	/// <summary>
	/// Each Gui and Make call names a parent made by an earlier call, as Make requires; the shared
	/// Type arrays pick each control's component set, a button being a UIButton with its sprite.
	/// </summary>
	static void BuildScene()
	{
		Type[] none = new Type[0];
		Type[] sprite = { typeof(PackedSprite) };
		Type[] text = { typeof(SpriteText) };
		Type[] button = { typeof(UIButton), typeof(PackedSprite) };
		Gui(null, none, "SC_GuiManager", "SC_GameLogic", "SC_MenuLogic", "SC_DataBaseKit", "SC_AudioManager", "SC_GameController");
		Gui(null, sprite, "Gui_Global_Background", "Gui_Story", "Input_Story", "Input_Menu", "Gui_Global_HighScoreList", "Gui_Game", "Input_Game");
		Gui(null, button, "Input_Global_HighScoreBack");
		Gui("Gui_Story", sprite, "Gui_Global_Story1");
		Gui("Input_Story", button, "Input_Story_Ready");
		Gui("Input_Menu", button, "Input_Menu_Defend", "Input_Menu_HighScore");
		Gui("Gui_Global_HighScoreList", text, Numbered("ScoreName", 1, 10).Concat(Numbered("ScoreAmount", 1, 10)).ToArray());
		Gui("Gui_Game", text, "Gui_Game_TimeTxt", "Gui_Game_MissileTxt", "Gui_Game_RocketTxt", "Gui_Game_ScoreTxt");
		Gui("Gui_Game", new[] { typeof(PackedSprite), typeof(Animator) }, Numbered("Gui_Game_Background", 0, 4));
		Gui("Gui_Game", sprite, Numbered("Gui_Game_Life", 0, 4));
		Gui("Gui_Game", sprite, "Gui_Game_Sand", "Gui_Game_WorldPlace", "Gui_Game_RedBox", "Gui_Game_PopUpBG", "Gui_Game_GameOverScreen", "Gui_Game_SubmitHighScore");
		Gui("Gui_Game_PopUpBG", text, "Gui_Game_PopUpTxt");
		Gui("Gui_Game_GameOverScreen", text, "Gui_Game_GameOverScreenTime", "Gui_Game_GameOverScreenMissed", "Gui_Game_GameOverScreenHit", "Gui_Game_GameOverScreenScore", "Gui_Game_GameOverScreenHighScore");
		Gui("Input_Game", new[] { typeof(UIStateToggleBtn), typeof(PackedSprite) }, "Input_Game_Sound");
		Gui("Input_Game", button, "Input_Game_PopUpsClose", "Input_Game_Share", "Input_Game_ViewHighScore", "Input_Game_SaveHighScore", "Input_Game_SubmitHighScore", "Input_Game_SubmitHighScoreTextBox");
		Gui("Input_Game_SubmitHighScoreTextBox", text, "Input_Game_SubmitHighScoreText");
		// StateName reads the first entry, On, until the toggle is tapped, and each tap moves to
		// the next entry, wrapping back to On.
		scene["Input_Game_Sound"].GetComponent<UIStateToggleBtn>().states = new[] { "On", "Off" };
		Make("Gui_Game_Floor", "Gui_Game", "Untagged", typeof(BoxCollider));
		Make("Galaxy", null, "Untagged", typeof(PackedSprite));
		Make("Main Camera", null, "Untagged", typeof(Camera));
		Make("HeadUpText", null, "Untagged", typeof(GUIText));
		Make("Missiles", null, "Untagged");
		Make("Cannon", null, "Untagged", typeof(SC_CannonLogic));
		Make("Cannon_Barrel", "Cannon", "Untagged", typeof(PackedSprite));
		Make("Cannon_BulletExit", "Cannon", "Untagged");
		Make("Cannon_Bullets", "Cannon", "Untagged");

		// Prefabs, with the children and references a missile and a bullet carry.
		Prefab("Bullet", "IronDome", typeof(SC_Bullet), typeof(SphereCollider), typeof(Rigidbody), typeof(PackedSprite));
		// The missile's children are made under the inactive Missile prefab, so none of them is
		// active in the hierarchy until a copy is made active; only Missile_Mesh carries a
		// collider and the Missile tag.
		SC_Missile missile = Prefab("Missile", "MissileParent", typeof(SC_Missile), typeof(Rigidbody)).GetComponent<SC_Missile>();
		missile.missileTexture = Make("Missile_Texture", "Missile", "Untagged", typeof(PackedSprite));
		missile.missileTrail = Make("Missile_Trail", "Missile", "Untagged", typeof(PackedSprite));
		missile.missileMesh = Make("Missile_Mesh", "Missile", "Missile", typeof(BoxCollider));
		missile.missileScore = Prefab("Score", "Untagged", typeof(SC_DestroyScore), typeof(PackedSprite));
		// Ten inactive root-level prefabs, Explosion00 to Explosion09, in that order in the list.
		missile.explosions = Numbered("Explosion", 0, 9).Select(n => Prefab(n, "Untagged", typeof(PackedSprite))).ToList();
		missile.haveXForce = true;
		missile.xForce = 20;
		missile.missilesTextures = new List<GameObject>();
		missile.missilesMeshs = new List<GameObject>();

		// Inspector values.
		SC_GameLogic gameLogic = scene["SC_GameLogic"].AddComponent<SC_GameLogic>();
		gameLogic.missile = scene["Missile"];
		gameLogic.missileHolder = scene["Missiles"];
		gameLogic.lunchPositions = new List<Vector3> { new Vector3(-4, 6, 0), new Vector3(0, 6, 0), new Vector3(4, 6, 0) };
		gameLogic.timeListForRockets = Enumerable.Repeat(1f, 8).ToList();
		SC_CannonLogic cannon = scene["Cannon"].GetComponent<SC_CannonLogic>();
		cannon.camera = scene["Main Camera"].GetComponent<Camera>();
		cannon.headUpText = scene["HeadUpText"].GetComponent<GUIText>();
		cannon.bulletPrefab = scene["Bullet"];
		cannon.bulletExitPrefab = scene["Cannon_BulletExit"];
		cannon.bulletsHolder = scene["Cannon_Bullets"];
		cannon.IronDomeCannon = scene["Cannon_Barrel"];
		scene["SC_AudioManager"].AddComponent<SC_AudioManager>().audioSourceAmount = 3;
		scene["SC_DataBaseKit"].AddComponent<SC_DataBaseKit>().address = Setting("DBKIT_ADDRESS", "http://127.0.0.1:5080/");
		scene["SC_MenuLogic"].AddComponent<SC_MenuLogic>();
		scene["SC_GameController"].AddComponent<SC_GameController>();

		// The device model, or a menu-layout folder given in its place as the Inspector override.
		SC_GuiManager guiManager = scene["SC_GuiManager"].AddComponent<SC_GuiManager>();
		string deviceModel = Setting("DEVICE_MODEL", "samsung GT-I9300");
		// A value naming a PlatformGenerations member becomes the layout override and the device
		// model falls back to the default; any other value is taken as the device model itself.
		if (Enum.IsDefined(typeof(DefinedVars.PlatformGenerations), deviceModel))
		{
			guiManager.OverridePrefabRef = Enum.Parse<DefinedVars.PlatformGenerations>(deviceModel);
			deviceModel = "samsung GT-I9300";
		}
		SystemInfo.deviceModel = deviceModel;
		SystemInfo.deviceName = "Host";

		// Blank placeholders for the menu layouts and sounds.
		foreach (string folder in Enum.GetNames(typeof(DefinedVars.PlatformGenerations)))
		{
			// Each layout folder gets an inactive placeholder registered under
			// "Folder/FolderMenu", and each sound a clip of length 1 under "Sounds/Name".
			Resources.registered[folder + "/" + folder + "Menu"] = Prefab(folder + "Menu", "Untagged", typeof(PackedSprite));
		}
		foreach (string sound in new[] { "SE_Click", "Alarm", "Shoot", "Explosion01", "SE_Gling" })
		{
			Resources.registered["Sounds/" + sound] = new AudioClip(sound, 1);
		}
	}
	#endregion

	#region Commands
	static void Frames(float _Seconds)
	{
		// The count is the wait divided by frameTime, rounded, but at least one: 0.1 gives 5
		// frames, 0.03 gives 1.5 which rounds to 2, and 0.01 gives 0.5 which rounds to 0 and is
		// raised to 1; the loop stops early once Application.quitting is set.
		for (int i = 0; i < Math.Max(1, (int)Math.Round(_Seconds / frameTime)) && !Application.quitting; i++)
		{
			EngineLoop.Frame(frameTime);
		}
	}

	static IEnumerable<GameObject> Active(string _Name)
	{
		// The object list is copied when this is called, so objects added or removed while the
		// result is walked do not disturb it; activeness is checked lazily per item, and a null
		// name matches every active object.
		return EngineLoop.objects.ToArray().Where(go => go.activeInHierarchy && (_Name == null || go.name == _Name));
	}

	static IEnumerable<GameObject> Tree(GameObject _Root)
	{
		// The root first, then each child's subtree in order, depth first.
		return new[] { _Root }.Concat(_Root.transform.children.SelectMany(c => Tree(c.gameObject)));
	}

	static float Number(string _Text)
	{
		// Invariant culture makes "1.5" parse the same under any locale; since group separators
		// are allowed, "1,5" reads as 15.
		return float.Parse(_Text, CultureInfo.InvariantCulture);
	}

	static void Run(string[] _Words)
	{
		if (_Words.Length == 0)
		{
			return;
		}
		// The words after the first, joined by single spaces; it serves as the object name for
		// tap, the key name, the typed text or the seconds to wait.
		string rest = _Words.Length > 1 ? string.Join(" ", _Words.Skip(1)) : string.Empty;
		switch (_Words[0])
		{
		case "tap":
			// The first active object of that name that has a UIButton is tapped; Guard logs an
			// exception thrown by the button's delegates instead of ending the command, so the
			// frame after the tap still runs.
			UIButton button = Active(rest).Select(go => go.GetComponent<UIButton>()).FirstOrDefault(b => b != null);
			if (button == null)
			{
				Console.WriteLine("No active button " + rest);
				return;
			}
			Guard(button.Tap);
			break;
		case "click":
			// click and touch need two number words, x then y; a missing one throws and is
			// reported by the main loop, and both inputs are cleared after the one frame that
			// follows.
			Input.mousePosition = new Vector3(Number(_Words[1]), Number(_Words[2]), 0);
			Input.mouseDown = true;
			break;
		case "touch":
			Input.touches.Add(new Touch { phase = TouchPhase.Began, position = new Vector2(Number(_Words[1]), Number(_Words[2])) });
			break;
		case "key":
			// The name must match a KeyCode member exactly, case included, or Enum.Parse throws.
			Input.keysDown.Add(Enum.Parse<KeyCode>(rest));
			break;
		case "type":
			TouchScreenKeyboard keyboard = TouchScreenKeyboard.opened;
			// Only a keyboard that is open and not yet done takes text; marking it done lets the
			// frame run afterwards see the text as finished.
			if (keyboard == null || keyboard.done)
			{
				Console.WriteLine("No keyboard is open");
				return;
			}
			keyboard.text = rest;
			keyboard.done = true;
			break;
		case "hit":
			Hit(_Words[1], _Words[2]);
			break;
		case "call":
			// The fourth word holds all remaining arguments, split again on spaces; with only
			// three words the member gets no arguments.
			Call(_Words[1], _Words[2], _Words.Length > 3 ? _Words[3].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0]);
			break;
		case "wait":
			// wait and show return before the trailing frame, so they leave the input state alone
			// and show advances no time.
			Frames(Number(rest));
			return;
		case "show":
			Show();
			return;
		default:
			Console.WriteLine("Unknown command " + _Words[0]);
			return;
		}
		// Every other handled command runs exactly one frame so the scripts can see the input,
		// then clears it, so a click, touch or key lasts one frame only.
		Frames(frameTime);
		Input.mouseDown = false;
		Input.touches.Clear();
		Input.keysDown.Clear();
	}

	static void Guard(Action _Action)
	{
		try
		{
			_Action();
		}
		catch (Exception e)
		{
			// The exception goes to Debug.LogError rather than to the main loop's Error output.
			Debug.LogError(e);
		}
	}

	/// <summary>
	/// A and B touch: each side's scripts get OnTriggerEnter with the other's collider. Where names
	/// repeat, the first object whose collider is still enabled takes part.
	/// </summary>
	static void Hit(string _A, string _B)
	{
		(GameObject go, Collider collider) a = Contact(_A);
		(GameObject go, Collider collider) b = Contact(_B);
		// Both sides are resolved before either message is sent, so if A's handler disables B's
		// collider, B is still told of the hit.
		if (a.collider == null || b.collider == null)
		{
			Console.WriteLine("No contact between " + _A + " and " + _B);
			return;
		}
		a.go.SendMessage("OnTriggerEnter", b.collider);
		b.go.SendMessage("OnTriggerEnter", a.collider);
	}

	static (GameObject go, Collider collider) Contact(string _Name)
	{
		foreach (GameObject go in Active(_Name))
		{
			// The object and its active descendants are searched in tree order for the first
			// enabled collider, so an object whose collider sits on a child is still found, while
			// the named object is the one that gets the message.
			Collider collider = Tree(go).Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Collider>()).FirstOrDefault(c => c != null && c.enabled);
			if (collider != null)
			{
				return (go, collider);
			}
		}
		return (null, null);
	}

	/// <summary>
	/// A method (a message, private ones too) or field of a component on the object NAME, or a
	/// static member of the class NAME; the arguments are converted to the parameter types.
	/// </summary>
	static void Call(string _Name, string _Member, string[] _Args)
	{
		// With an active object of that name, each component is tried in order with its own type;
		// otherwise there is one null target paired with the first loaded type of that full name,
		// so only static members are reachable, and with no such type nothing is tried.
		GameObject go = Active(_Name).FirstOrDefault();
		IEnumerable<object> targets = go != null ? go.components.Cast<object>() : new object[] { null };
		Type[] types = go != null ? go.components.Select(c => c.GetType()).ToArray() : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(_Name)).Where(t => t != null).Take(1).ToArray();
		BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
		foreach ((object target, Type type) in targets.Zip(types))
		{
			// A method matches when the argument count lies between its required and total
			// parameter counts, and the first match in reflection order is used; a method wins
			// over a field of the same name, and the next component is tried only when this one
			// has neither.
			MethodInfo method = type.GetMethods(flags).FirstOrDefault(m => m.Name == _Member && m.GetParameters().Count(p => !p.IsOptional) <= _Args.Length && m.GetParameters().Length >= _Args.Length);
			FieldInfo field = type.GetField(_Member, flags);
			if (method != null)
			{
				// Parameters beyond the given arguments take their declared defaults.
				object[] values = method.GetParameters().Select((p, i) => i < _Args.Length ? Convert(_Args[i], p.ParameterType) : p.DefaultValue).ToArray();
				object result = EngineLoop.Invoke(target, method, values);
				if (method.ReturnType != typeof(void))
				{
					// A void method prints nothing; any other result is printed through Format.
					Console.WriteLine(_Name + "." + _Member + " = " + Format(result));
				}
				return;
			}
			if (field != null)
			{
				// With an argument the field is set from the first one and then read back; without
				// one it is only read.
				if (_Args.Length > 0)
				{
					field.SetValue(target, Convert(_Args[0], field.FieldType));
				}
				Console.WriteLine(_Name + "." + _Member + " = " + Format(field.GetValue(target)));
				return;
			}
		}
		Console.WriteLine("Nothing to call: " + _Name + " " + _Member);
	}

	static object Convert(string _Text, Type _Type)
	{
		// Enums are parsed by member name, case included; everything else goes through
		// Convert.ChangeType in invariant culture, so "2.5" becomes a float 2.5 and "true" a bool.
		return _Type.IsEnum ? Enum.Parse(_Type, _Text) : System.Convert.ChangeType(_Text, _Type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Each active object that shows something: its name and its text, animation or state.
	/// </summary>
	static void Show()
	{
		foreach (GameObject go in Active(null))
		{
			SpriteText spriteText = go.GetComponent<SpriteText>();
			GUIText guiText = go.GetComponent<GUIText>();
			PackedSprite packedSprite = go.GetComponent<PackedSprite>();
			Animator animator = go.GetComponent<Animator>();
			UIStateToggleBtn toggle = go.GetComponent<UIStateToggleBtn>();
			// An object with only an Animator or a toggle, and no text or sprite, is not listed.
			if (spriteText == null && guiText == null && packedSprite == null)
			{
				continue;
			}
			string line = go.name;
			if (spriteText != null || guiText != null)
			{
				// SpriteText is preferred over GUIText, and newlines are written as \n so each
				// object stays on one output line.
				line += " \"" + (spriteText != null ? spriteText.Text : guiText.text).Replace(Environment.NewLine, "\\n") + "\"";
			}
			if (packedSprite != null && packedSprite.animation != null)
			{
				line += " animation " + packedSprite.animation;
			}
			// A disabled animator's state is left out.
			if (animator != null && animator.enabled && animator.state != null)
			{
				line += " animator " + animator.state;
			}
			if (toggle != null)
			{
				line += " state " + toggle.StateName;
			}
			Console.WriteLine(line);
		}
	}
	#endregion

	#region Events
	/// <summary>
	/// The game's other scenes would listen to these; here each is printed with its arguments.
	/// </summary>
	static void PrintEvents(Type _Type)
	{
		// For each public static event, a lambda with the delegate's exact parameters is built and
		// compiled; it boxes every argument into an object array and calls PrintEvent with the
		// event's name, and it is attached with a null target since the events are static.
		foreach (EventInfo e in _Type.GetEvents(BindingFlags.Public | BindingFlags.Static))
		{
			ParameterExpression[] parameters = e.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
			Expression arguments = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
			Expression body = Expression.Call(typeof(Program).GetMethod(nameof(PrintEvent), BindingFlags.NonPublic | BindingFlags.Static), Expression.Constant(e.Name), arguments);
			e.AddEventHandler(null, Expression.Lambda(e.EventHandlerType, body, parameters).Compile());
		}
	}

	static void PrintEvent(string _Name, object[] _Arguments)
	{
		Console.WriteLine("Event " + _Name + ": " + string.Join(", ", _Arguments.Select(Format)));
	}

	/// <summary>
	/// Values are formatted recursively; string is tested before IEnumerable because a string is a
	/// sequence of chars, and IDictionary before IEnumerable so entries print as pairs, e.g. a
	/// dictionary of a to 1 gives {a: 1} and a list of 1 and 2 gives [1, 2].
	/// </summary>
	static string Format(object _Value)
	{
		if (_Value == null)
		{
			return "null";
		}
		if (_Value is string text)
		{
			return text;
		}
		if (_Value is IDictionary dictionary)
		{
			return "{" + string.Join(", ", dictionary.Keys.Cast<object>().Select(k => Format(k) + ": " + Format(dictionary[k]))) + "}";
		}
		if (_Value is IEnumerable items)
		{
			return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
		}
		// A PulledMail prints each of its public fields as name and formatted value.
		if (_Value is PulledMail)
		{
			return "PulledMail(" + string.Join(", ", _Value.GetType().GetFields().Select(f => f.Name + " " + Format(f.GetValue(_Value)))) + ")";
		}
		return _Value.ToString();
	}
	#endregion
}
