/*
 * Holds one player's session data as a plain mutable record: login details, currency balances,
 * room and opponent details, connection flags, and a state from DefinedVars.UserState. Each
 * property simply reads or writes its backing field with no checks, so callers are responsible for
 * keeping the values consistent.
 */
using UnityEngine;

public class User  {

    private DefinedVars.UserState userState;
    /// <summary>
    /// The App42 and AppWarp flags start false, and this class never changes them itself; callers
    /// set them through the properties.
    /// </summary>
    private bool isConnectedToApp42 = false, isAuthenticateInApp42 = false, isConnectedToAppWarp = false;

    /// <summary>
    /// These strings start empty rather than null, so a read before any set returns an empty
    /// string, though the setters also accept null.
    /// </summary>
    private string roomID = string.Empty, CurrentroomName = string.Empty, userName = string.Empty, PWD = string.Empty,
                    userEmail = string.Empty, opponent = string.Empty,currentSessionID = string.Empty;
    /// <summary>
    /// These values start at zero, and the setters accept any int, including negative numbers.
    /// </summary>
    private int numberPlayersInRoom, virtualCurrency, realCurrency;

	/// <summary>
	/// These are static, so every User instance shares them and code can read them without an
	/// instance.
	/// </summary>
	public static string apiKey = "YOUR_API_KEY";
	public static string secretKey = "YOUR_SECRET_KEY";
	public static string gameName = "YOUR_GAME_NAME";

	public User() {
		// A new user starts in the Nothing state until a caller assigns CurrentUserState.
		userState = DefinedVars.UserState.Nothing;
	}

    public int VirtualCurrency
    {
        get { return virtualCurrency; }
        set { virtualCurrency = value; }
    }

    public int RealCurrency
    {
        get { return realCurrency; }
        set { realCurrency = value; }
    }

    public string UserName
    {
        get { return userName; }
        set { userName = value; }
    }

    public string UserPWD
    {
        get { return PWD; }
        set { PWD = value; }
    }

    public string UserEmail
    {
        get { return userEmail; }
        set { userEmail = value; }
    }

    public string RoomID
    {
        get { return roomID; }
        set { roomID = value; }
    }

    public string CurrentRoomName
    {
        get { return CurrentroomName; }
        set { CurrentroomName = value; }
    }

    public DefinedVars.UserState CurrentUserState
    {
        get { return userState; }
        set { userState = value; }
    }

    public bool IsConnectedToApp42
    {
        get { return isConnectedToApp42; }
        set { isConnectedToApp42 = value; }
    }

    public bool IsConnectedToAppWarp
    {
        get { return isConnectedToAppWarp; }
        set { isConnectedToAppWarp = value; }
    }

    public string Opponent
    {
        get { return opponent; }
        set { opponent = value; }
    }

    public int NumberPlayersInRoom
    {
        get
        {
            return numberPlayersInRoom;
        }

        set
        {
            numberPlayersInRoom = value;
        }
    }


}
