/*
 * Static wrapper over the FB SDK that covers init, login, friend invites, two Graph API queries
 * and feed posts. Each request hands FB a private callback that turns the FBResult into one of the
 * static events below, and does nothing when no handler is subscribed. Handlers must therefore be
 * attached before the request is made. The picture query also caches its URL in a static field
 * that GetProfilePictureUrl reads back.
 */
using UnityEngine;
using System.Collections.Generic;

using Facebook.MiniJSON;

public class FacebookKit {

	public delegate void FacebookLoginCallBack(bool _IsLogged , string _UserID);
	public static event  FacebookLoginCallBack OnLoginCallBack;

	public delegate void FacebookInviteFriendsCallBack(bool _HaveError , string Result);
	public static event  FacebookInviteFriendsCallBack OnFriendsInviteCallBack;

	public delegate void FacebookMeGraphCallBack(Dictionary<string , object> _Result);
	public static event  FacebookMeGraphCallBack OnMeGraphCallBack;

	public delegate void FacebookPictureProfileGraphCallBack(string _Url);
	public static event  FacebookPictureProfileGraphCallBack OnPictureProfileGraphCallBack;

	/// <summary>
	/// Holds the last profile picture URL parsed by MyPictureGraphCallBack, and stays empty until
	/// one arrives.
	/// </summary>
	public static string profilePictureUrl = string.Empty;

	public static void InitFacebook(){
		FB.Init(SetInit , OnHideUnity , null);
	}
	private static void SetInit()
	{
	}
	/// <summary>
	/// Freezes time-scaled game time while Facebook UI hides the game and sets it back to normal
	/// speed when the game is shown again.
	/// </summary>
	private static void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown)
		{
			// pause the game - we will need to hide
			Time.timeScale = 0;
		}
		else
		{
			// start the game back up - we're getting focus again
			Time.timeScale = 1;
		}
	}
	public static void Login(string _Authorization){
		FB.Login(_Authorization , AuthCallback);
	}
	/// <summary>
	/// Success is judged by FB.IsLoggedIn, not by the result contents, and a failed login reports
	/// an empty user id.
	/// </summary>
	private static void AuthCallback(FBResult result)
	{
		if(FB.IsLoggedIn){
			if(OnLoginCallBack != null){
				OnLoginCallBack(true , FB.UserId);
			}
		}else{
			if(OnLoginCallBack != null){
				OnLoginCallBack(false , string.Empty );
			}
		}
	}
	public static bool IsLoggedToFacebook(){
		return FB.IsLoggedIn;
	}
	
	public static string GetUserId(){
		return FB.UserId;
	}
	public static void InviteFriends(){
		FacebookDelegate MyCallback = InviteFriendsCallBack;
		// The same text serves as both message and title, and the other request options are left
		// null or empty.
		FB.AppRequest("Let's eat and be prosperous!" , null ,  string.Empty , null  , null , string.Empty , "Let's eat and be prosperous!" , MyCallback );
	}
	private static void InviteFriendsCallBack(FBResult _Res)
	{
		// A null or empty Error counts as success, so handlers get false with the raw response
		// text, or true with the error message.
		if(string.IsNullOrEmpty(_Res.Error)){
			if(OnFriendsInviteCallBack != null){
				OnFriendsInviteCallBack(false , _Res.Text);
			}
		}else{
			if(OnFriendsInviteCallBack != null){
				OnFriendsInviteCallBack(true , _Res.Error);
			}
		}
	}
	public static void GetMeGraph(){
		FB.API("me" , Facebook.HttpMethod.GET , MeGraphCallBack);
	}
	private static void MeGraphCallBack(FBResult _Res)
	{
		Debug.Log(_Res.Text);
		// Text that is not a JSON object yields null, which subscribers receive unchanged.
		Dictionary<string, object> fields = Json.Deserialize(_Res.Text) as Dictionary<string, object>;
		if(OnMeGraphCallBack != null){
			OnMeGraphCallBack(fields);
		}
	}
	public static void GetMyPictureGraph(){
		FB.API("me?fields=picture.height(200).width(200)" , Facebook.HttpMethod.GET , MyPictureGraphCallBack);
	}
	private static void MyPictureGraphCallBack(FBResult _Res)
	{
		Debug.Log(_Res.Text);
		Dictionary<string, object> fields = Json.Deserialize(_Res.Text) as Dictionary<string, object>;
		object picture;
		// Without a "picture" key, or when the text is not a JSON object, no event fires and the
		// cached URL keeps its earlier value.
		if (fields != null && fields.TryGetValue("picture", out picture))
		{
			// Expects the shape {"picture":{"data":{"url":...}}}, and a missing data or url key
			// throws here.
			profilePictureUrl = (string) (((Dictionary<string, object>)picture)["data"] as Dictionary<string , object>)["url"];
			if(OnPictureProfileGraphCallBack != null){
				OnPictureProfileGraphCallBack(profilePictureUrl);
			}
		}
	}
	public static string GetProfilePictureUrl(){
		return profilePictureUrl;
	}

	public static void PostToFacebookFeed(string _LinkCaption , string _Picture , string _LinkName , string _Link){
		Debug.Log("PostToFacebookFeed");
		// Only link, link name, caption and picture are set, and every other feed argument is
		// empty or null.
		FB.Feed(string.Empty , _Link ,  _LinkName , _LinkCaption , string.Empty , _Picture , string.Empty , string.Empty , string.Empty , string.Empty , null , null);
	}
	
}
