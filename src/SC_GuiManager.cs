/*
 * Keeps a single persistent GUI manager: Awake maps every object tagged UnityObjects by name into
 * unityObjects, the shared registry the game logic reads. The first instance's Start sizes the
 * layout, picks a menu prefab folder from the device model or an inspector override, and loads
 * that menu prefab. Any later instance destroys itself. It also stores the notification setting in
 * PlayerPrefs and can post to a Facebook feed.
 */
using UnityEngine;
using System.Collections.Generic;
using static DefinedVars;
using Facebook.MiniJSON;

public class SC_GuiManager : MonoBehaviour {
	public Dictionary<string, GameObject> unityObjects;
	private string						prefabRef = string.Empty;
	private bool 						isKeyBoardOpen;
	private bool						shouldCallOnLevelWasLoaded;
	
	public PlatformGenerations			OverridePrefabRef;
	public bool							shouldInstantiate = true;
	public bool							isOverrideToFacebook;
	
	[HideInInspector]
	public User							currentUser;
	public UserInfo						currentUserInfo;
	public string						deviceToken = string.Empty;
	
	public UserConnection				userConnection;
	public static bool					notifications;

	/// <summary>
	/// Static, so it survives scene loads and marks that a manager has already been kept.
	/// </summary>
	private static bool isInstantiate = false;
	
	private static Dictionary<string, int> aw;
	
	public delegate void FinishedInitGameObjectsHandler ();
	public static event FinishedInitGameObjectsHandler OnFinishedInitGameObjects;

	void OnEnable(){
	}

	void OnDisable(){
	}
	
	// Use this for initialization
	void Awake () {
		Debug.Log(gameObject.name);
		currentUser = new User();
		currentUserInfo = new UserInfo();
		userConnection = UserConnection.Default;
		GetNotifications();
		
		// Dictionary.Add throws on a duplicate key, so two tagged objects with the same name break
		// start-up.
		unityObjects = new Dictionary<string, GameObject>();
		GameObject[] tempUnityObjects = GameObject.FindGameObjectsWithTag("UnityObjects");
		foreach(GameObject _unityObject in tempUnityObjects){
			unityObjects.Add(_unityObject.name,_unityObject);
		}
	}

	void Start () {
		// First instance: it initialises and is kept across scene loads. Any later copy removes
		// its GameObject.
		if (!isInstantiate){
			Init();
			DontDestroyOnLoad(this);
			isInstantiate = true;
			shouldCallOnLevelWasLoaded = true;
		}else{
			Destroy(gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnLevelWasLoaded(){
		if (shouldCallOnLevelWasLoaded){
			Debug.Log("On Scene Loaded " + Application.loadedLevelName);
		}
	}

	public void Init(){
		CalcResolution();
		
		Debug.Log("Android");
		Debug.Log(SystemInfo.deviceModel);
		Debug.Log(SystemInfo.deviceName);

		// Maps known device model strings to a prefab folder name; unknown models leave prefabRef
		// empty unless OverridePrefabRef is set.
		switch (SystemInfo.deviceModel)
		{
		case "samsung GT-I9000T" :
			prefabRef = "GalaxyS1";
			break;
		case "samsung GT-I9100" : 
			prefabRef = "GalaxyS2";
			break;
		case "samsung GT-I9300" :
			prefabRef = "GalaxyS3";
			break;
		case "samsung GT-I9500" :
			prefabRef = "GalaxyS4";
			break;
		case "samsung GT-S6500" :
			prefabRef = "GalaxyMini2";
			break;
		case "samsung GT-I8190" :
			prefabRef = "GalaxyMini3";
			break;
		case "samsung GT-I9190" :
			prefabRef = "GalaxyMini4";
			break;
		default :
			break;
		}
		InitMenuButtonsLogic();
	}

	public void InitMenuButtonsLogic(){
		if (shouldInstantiate){
			if (OverridePrefabRef != PlatformGenerations.Default){
				prefabRef = OverridePrefabRef.ToString();
			}
			// Loads the prefab at "<ref>/<ref>Menu" from Resources, for example "X/XMenu" when
			// prefabRef is "X".
			Instantiate(Resources.Load(prefabRef+"/"+prefabRef+"Menu"));
		}
		// Raised even when shouldInstantiate is false, so listeners are told that set-up has
		// finished in both cases.
		if (OnFinishedInitGameObjects != null) {
			OnFinishedInitGameObjects();	
		}
	}

	public void GetNotifications(){
		// The value is stored with bool.ToString, so only the exact string "True" turns
		// notifications on; a missing key means off.
		if (PlayerPrefs.GetString("Notifications") == "True"){
			notifications = true;
		}else{
			notifications = false;
		}
	}

	public void SetNotifications(bool _IsActive){
		Debug.Log(_IsActive);
		notifications = _IsActive;
		PlayerPrefs.SetString("Notifications",_IsActive.ToString());
	}
	
	public void CalcResolution(){
		float CalcValue = (float)Screen.width/(float)Screen.height;
		Debug.Log("CalcValue " + CalcValue + " " + Screen.width+"x"+Screen.height);
		// Scales the scene object found by name sideways by the screen's width-to-height ratio
		// divided by 1.7777778: 1920x1080 gives 1.0 and 1024x768 gives 0.75.
		CalcValue = CalcValue/1.7777778f;
		Debug.Log("CalcValue " + CalcValue);
		
		GameObject.Find("Galaxy").transform.localScale = new Vector3(CalcValue,1,1);
		float forceAdaptToResolution = (float)Screen.width/(float)Screen.height - 1.5f;

		Debug.Log("forceAdaptToResolution " + forceAdaptToResolution);
	}

	public static void PostToFacebookFeed()
	{
		Debug.Log("PostToFacebookFeed");
		FB.Feed(string.Empty,"http://apps.facebook.com/irondome","Checkout Iron Dome","Iron Dome Game",string.Empty,"http://news.bbcimg.co.uk/media/images/76759000/jpg/_76759549_8b0607de-0203-460d-a6e5-025571387471.jpg",string.Empty,string.Empty,string.Empty,string.Empty,null,null);
	}

}
