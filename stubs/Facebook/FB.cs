// Stand-in for the Facebook SDK, a sign-in service that is not rebuilt: it signs in a stand-in user
// (FACEBOOK_USER_ID, FACEBOOK_USER_NAME), prints what it would send, and answers the calls the
// scripts make.
using System;
using System.Collections.Generic;
using Facebook;
using UnityEngine;

public delegate void FacebookDelegate(FBResult _Result);
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool _IsGameShown);

public class FBResult
{
	public FBResult(string _Text, string _Error)
	{
		Text = _Text;
		Error = _Error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FB
{
	static HideUnityDelegate onHideUnity;
	static IFacebook facebook;
	static int requests;

	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; } = string.Empty;

	static string Setting(string _Name, string _Default)
	{
		return Environment.GetEnvironmentVariable(_Name) ?? _Default;
	}

	/// <summary>
	/// Starts the platform loader, which hands FB its platform when it starts, and calls back.
	/// </summary>
	public static void Init(InitDelegate _OnInitComplete, HideUnityDelegate _OnHideUnity, string _AuthResponse)
	{
		onHideUnity = _OnHideUnity;
		FBComponentFactory.GetComponent<IOSFacebookLoader>(IfNotExist.AddNew);
		if (_OnInitComplete != null)
		{
			_OnInitComplete();
		}
	}

	/// <summary>
	/// Hides the game while it signs in, then shows it again and calls back.
	/// </summary>
	public static void Login(string _Scope, FacebookDelegate _Callback)
	{
		ShowGame(false);
		IsLoggedIn = true;
		UserId = Setting("FACEBOOK_USER_ID", "1000");
		Console.WriteLine("FB.Login: " + UserId + " signed in for " + _Scope);
		ShowGame(true);
		_Callback(new FBResult(global::MiniJSON.Json.Serialize(new Dictionary<string, string> { { "user_id", UserId } }), null));
	}

	static void ShowGame(bool _IsShown)
	{
		if (onHideUnity != null)
		{
			onHideUnity(_IsShown);
			Console.WriteLine("FB: game " + (_IsShown ? "shown" : "hidden") + ", Time.timeScale " + Time.timeScale);
		}
	}

	public static void Feed(string _ToId, string _Link, string _LinkName, string _LinkCaption, string _LinkDescription, string _Picture,
							string _MediaSource, string _ActionName, string _ActionLink, string _Reference, Dictionary<string, string[]> _Properties, FacebookDelegate _Callback)
	{
		Console.WriteLine("FB.Feed: " + _LinkCaption + " | " + _LinkName + " | " + _Link + " | " + _Picture);
		if (_Callback != null)
		{
			_Callback(new FBResult("{}", null));
		}
	}

	public static void AppRequest(string _Message, string[] _To, string _Filters, string[] _ExcludeIds, int? _MaxRecipients, string _Data, string _Title, FacebookDelegate _Callback)
	{
		Console.WriteLine("FB.AppRequest: " + _Title + " | " + _Message);
		_Callback(new FBResult(global::MiniJSON.Json.Serialize(new Dictionary<string, string> { { "request", (++requests).ToString() } }), null));
	}

	/// <summary>
	/// Answers "me" with the signed-in user's id and name, and a picture query with its URL; an
	/// Error when nobody is signed in.
	/// </summary>
	public static void API(string _Query, HttpMethod _Method, FacebookDelegate _Callback)
	{
		if (!IsLoggedIn)
		{
			_Callback(new FBResult(string.Empty, "Nobody is signed in"));
			return;
		}
		object answer;
		if (_Query.StartsWith("me?fields=picture"))
		{
			Dictionary<string, object> data = new Dictionary<string, object> { { "url", "https://pictures.example/" + UserId + ".jpg" } };
			answer = new Dictionary<string, object> { { "picture", new Dictionary<string, object> { { "data", data } } } };
		}
		else
		{
			answer = new Dictionary<string, string> { { "id", UserId }, { "name", Setting("FACEBOOK_USER_NAME", "Player") } };
		}
		_Callback(new FBResult(global::MiniJSON.Json.Serialize(answer), null));
	}

	public abstract class CompiledFacebookLoader : MonoBehaviour
	{
		protected abstract IFacebook fb { get; }

		void Start()
		{
			facebook = fb;
			Debug.Log("FB: platform " + facebook.GetType().Name + " ready");
		}
	}
}

namespace Facebook
{
	public enum HttpMethod
	{
		GET,
	}

	public enum IfNotExist
	{
		AddNew,
	}

	public interface IFacebook
	{
	}

	public class IOSFacebook : MonoBehaviour, IFacebook
	{
	}

	public static class FBComponentFactory
	{
		static GameObject facebookObject;

		/// <summary>
		/// The component on the SDK's own object, added when it is missing.
		/// </summary>
		public static T GetComponent<T>(IfNotExist _IfNotExist) where T : MonoBehaviour
		{
			if (facebookObject == null)
			{
				facebookObject = new GameObject("FacebookSDK");
			}
			T component = facebookObject.GetComponent<T>();
			if (component == null && _IfNotExist == IfNotExist.AddNew)
			{
				component = (T)facebookObject.AddComponent(typeof(T));
			}
			return component;
		}
	}
}
