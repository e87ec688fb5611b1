/*
 * Drives the menu, story, game-over and high-score screens by switching on and off objects looked
 * up by name in the GUI manager's unityObjects dictionary. Awake finds three manager components by
 * object name and initialises FacebookKit. Start marks the state as Menu and requests the
 * "IronDome" score list, which comes back through OnGetScoreList and is cached in highScore. When
 * the GUI manager reports its objects ready, OnFinishedInitGameObjects leaves only the menu
 * visible. After a game, CheckForNewHighScore stores a qualifying score that is later submitted
 * under the keyboard-typed name or shared, and currentState decides where the score list's Back
 * button leads.
 */
using UnityEngine;
using System.Collections.Generic;

public class SC_MenuLogic : MonoBehaviour 
{
	/// <summary>
	/// Text being edited on the touch keyboard; Update copies it in every frame and the submit
	/// button sends it as the player name.
	/// </summary>
	public  string 		msg 		= string.Empty;
	
	private SC_GuiManager sc_GuiManager;
	private SC_GameLogic  sc_GameLogic;
	private SC_DataBaseKit sc_DataBaseKit;
	
	private bool haveHighScore;
	/// <summary>
	/// Each dictionary maps score text (key) to player name (value). It stays null until a download
	/// succeeds.
	/// </summary>
	private List<Dictionary<string, string>> highScore;
	/// <summary>
	/// Score accepted by CheckForNewHighScore, or 0 when none qualified; used by submit and share.
	/// </summary>
	private int gameHighScore;
	
	private bool isKeyBoardOpen;
	public TouchScreenKeyboard touchScreenKeyboard;
	
	/// <summary>
	/// Menu before a game, Game once one starts; the score list's Back button branches on it.
	/// </summary>
	public DefinedVars.State currentState;
	
    void OnEnable()
    {
        // OnDisable removes these same three handlers, so a disabled component gets no further
        // callbacks.
        SC_GuiManager.OnFinishedInitGameObjects += OnFinishedInitGameObjects; 
        SC_DataBaseKit.OnGetScoreList += OnGetScoreList;
		FacebookKit.OnLoginCallBack += OnLoginCallBack;
    }

    void OnDisable()
    {
        SC_GuiManager.OnFinishedInitGameObjects -= OnFinishedInitGameObjects; 
        SC_DataBaseKit.OnGetScoreList -= OnGetScoreList;
		FacebookKit.OnLoginCallBack -= OnLoginCallBack;
    }
	void Awake()
	{
        // Only fills references not already set. GameObject.Find returns null for a missing name,
        // and the GetComponent call on it then throws.
        if(sc_GuiManager == null)
        {
            sc_GuiManager = GameObject.Find("SC_GuiManager").GetComponent<SC_GuiManager>();
        }

        if(sc_GameLogic == null)
        {
            sc_GameLogic = GameObject.Find("SC_GameLogic").GetComponent<SC_GameLogic>();
        }
        
        if(sc_DataBaseKit == null)
        {
            sc_DataBaseKit = GameObject.Find("SC_DataBaseKit").GetComponent<SC_DataBaseKit>();
        }
		
		FacebookKit.InitFacebook();
	}
	
	void Start () 
	{
		currentState = DefinedVars.State.Menu;
		// The reply arrives through OnGetScoreList, which OnEnable subscribed before Start runs.
		sc_DataBaseKit.GetHighScore("IronDome");
	}
	
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
		
		if(Input.GetKeyDown(KeyCode.A))
		{
			Input_Game_ShareLogic();
		}
		
		if(Input.GetKeyDown(KeyCode.S))
		{
			sc_DataBaseKit.SetHighScore("IronDome", "BigMan", "1340");
		}
		
		// While the keyboard is open its text is mirrored into msg each frame. When done, polling
		// stops and the final text goes onto the submit label.
		if(isKeyBoardOpen)
		{
			msg = touchScreenKeyboard.text;
			
			if(touchScreenKeyboard.done)
			{
				isKeyBoardOpen = false;
				sc_GuiManager.unityObjects["Input_Game_SubmitHighScoreText"].GetComponent<SpriteText>().Text = msg;
			}
		}
	}
	
	public void OpenKeyboard(string _Msg)
	{
		isKeyBoardOpen	 			= true;
		msg = _Msg;
		touchScreenKeyboard			= TouchScreenKeyboard.Open(msg);
	}
	
    /// <summary>
    /// Runs once the GUI manager has built its objects, since every lookup below needs them in the
    /// dictionary.
    /// </summary>
    public void OnFinishedInitGameObjects()
    {		
		sc_GuiManager.unityObjects["Gui_Game_RedBox"].SetActive(false);
		sc_GuiManager.unityObjects["Gui_Game_GameOverScreen"].SetActive(false);
		sc_GuiManager.unityObjects["Gui_Global_HighScoreList"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Menu_HighScore"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Global_HighScoreBack"].SetActive(false);

		SubmitHighScore(false);
		Game(false);
		Story(false);
		Menu(true);
    }
	
	public void OnGetScoreList(bool isSuccess, List<Dictionary<string, string>> scoreList)
	{
		// On failure highScore keeps any list cached earlier, so old scores can still be shown.
		if(isSuccess)
		{
			Debug.Log("Successfully downloaded HighScore");
			highScore = scoreList;
			haveHighScore = true;
			
			for(int i=0; i<highScore.Count; i++)
			{
				Dictionary<string, string> newScoreList = highScore[i];
				
				foreach (string key in newScoreList.Keys)
				{
					Debug.Log((i+1) + ". " +newScoreList[key] + ": " + key);
				}
			}
			
			// The menu's high-score button appears only when no game is running, so a reply
			// arriving mid-game doesn't put it over the play screen.
			if(!sc_GameLogic.isGameStarted)
			{
			sc_GuiManager.unityObjects["Input_Menu_HighScore"].SetActive(true);
			}
		}
		else
		{
			haveHighScore = false;
			Debug.Log("Couldnt Download HighScore");
		}
	}
	
	public void Input_Menu_CreditLogic()
	{
		Debug.Log("Input_Menu_Credit");
	}
	
	/// <summary>
	/// Menu leads to the first story page; its Ready button (Input_Story_ReadyLogic) starts the
	/// game.
	/// </summary>
	public void Input_Menu_DefendLogic()
	{
		sc_GuiManager.unityObjects["SC_AudioManager"].GetComponent<SC_AudioManager>().PlaySoundEffect("SE_Click");
		Debug.Log("Input_Menu_Defend");
		Menu(false);
		Story(true);
		sc_GuiManager.unityObjects["Gui_Global_Story1"].SetActive(true);
		sc_GuiManager.unityObjects["Input_Story_Ready"].SetActive(true);
	}
	
	public void Game(bool _IsActive)
	{
		sc_GuiManager.unityObjects["Gui_Game"].SetActive(_IsActive);
		sc_GuiManager.unityObjects["Input_Game"].SetActive(_IsActive);
	}
	
	public void Menu(bool _IsActive)
	{
		sc_GuiManager.unityObjects["Input_Menu"].SetActive(_IsActive);
	}
	
	public void Story(bool _IsActive)
	{
		sc_GuiManager.unityObjects["Gui_Story"].SetActive(_IsActive);
		sc_GuiManager.unityObjects["Input_Story"].SetActive(_IsActive);
	}
	
	public void SubmitHighScore(bool _IsActive)
	{
		sc_GuiManager.unityObjects["Gui_Game_SubmitHighScore"].SetActive(_IsActive);
		sc_GuiManager.unityObjects["Input_Game_SubmitHighScore"].SetActive(_IsActive);
		sc_GuiManager.unityObjects["Input_Game_SubmitHighScoreTextBox"].SetActive(_IsActive);
	}
	
	/// <summary>
	/// Ends in the same game setup as Input_Story_ReadyLogic, without hiding the story page or
	/// Ready button.
	/// </summary>
	public void Input_Story_Story01Logic()
	{
		Debug.Log("Input_Ready_ReadyLogic");
		sc_GuiManager.unityObjects["Gui_Global_Background"].SetActive(false);
		Story(false);
		Game(true);
		sc_GuiManager.unityObjects["Input_Game_PopUpsClose"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Game_Share"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Game_ViewHighScore"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Game_SaveHighScore"].SetActive(false);
	    // currentState becomes Game here, so from now on Back from the score list returns to the
	    // game-over screen rather than the menu.
	    sc_GameLogic.RestartGame();
		currentState = DefinedVars.State.Game;
	}
	
	public void Input_Story_ReadyLogic()
	{
		sc_GuiManager.unityObjects["SC_AudioManager"].GetComponent<SC_AudioManager>().PlaySoundEffect("SE_Click");
		sc_GuiManager.unityObjects["Input_Story_Ready"].SetActive(false);
		sc_GuiManager.unityObjects["Gui_Global_Story1"].SetActive(false);
		sc_GuiManager.unityObjects["Gui_Global_Background"].SetActive(false);
		Story(false);
		Game(true);
		sc_GuiManager.unityObjects["Input_Game_PopUpsClose"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Game_Share"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Game_ViewHighScore"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Game_SaveHighScore"].SetActive(false);
	    sc_GameLogic.RestartGame();
		currentState = DefinedVars.State.Game;
	}
	
	public void Input_Menu_HighScoreLogic()
	{
		Menu(false);
		sc_GuiManager.unityObjects["Input_Global_HighScoreBack"].SetActive(true);
		sc_GuiManager.unityObjects["Gui_Global_HighScoreList"].SetActive(true);
		HighScoreLogic();
	}
	
	/// <summary>
	/// Returns to whichever screen opened the list: the menu in state Menu, otherwise the game-over
	/// screen with its buttons.
	/// </summary>
	public void Input_Global_HighScoreBackLogic()
	{
		Debug.Log(currentState);
		sc_GuiManager.unityObjects["Gui_Global_HighScoreList"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Global_HighScoreBack"].SetActive(false);

		if(currentState == DefinedVars.State.Menu)
		{
			Menu(true);
		}
		else
		{
			sc_GuiManager.unityObjects["Gui_Game_GameOverScreen"].SetActive(true);
			sc_GuiManager.unityObjects["Input_Game_PopUpsClose"].SetActive(true);
			sc_GuiManager.unityObjects["Input_Game_Share"].SetActive(true);
			sc_GuiManager.unityObjects["Input_Game_ViewHighScore"].SetActive(true);
		}
	}
	
	/// <summary>
	/// Label names are zero-padded for rows 1 to 9 and unpadded from row 10: i=0 gives
	/// "ScoreName01", i=9 gives "ScoreName10". Every row in the list needs matching label objects
	/// or the lookup throws. The key "-1" marks an empty slot and is shown as "Empty" with score 0.
	/// Before any good download there is no list, and the rows keep their text.
	/// </summary>
	public void HighScoreLogic()
	{
		for(int i=0; highScore != null && i<highScore.Count; i++)
		{
			Dictionary<string, string> newScoreList = highScore[i];
			
			// A row with more than one entry would have each later key overwrite the same row's
			// labels.
			foreach (string key in newScoreList.Keys)
			{
				if(i<9)
				{
					if(key == "-1")
					{
						sc_GuiManager.unityObjects["ScoreName0" + (i+1).ToString()].GetComponent<SpriteText>().Text = "Empty";
						sc_GuiManager.unityObjects["ScoreAmount0" + (i+1).ToString()].GetComponent<SpriteText>().Text = "0";
					}
					else
					{
						sc_GuiManager.unityObjects["ScoreName0" + (i+1).ToString()].GetComponent<SpriteText>().Text = newScoreList[key];
						// Score and name come from key and value respectively, the reverse of the
						// dictionary's usual reading.
						sc_GuiManager.unityObjects["ScoreAmount0" + (i+1).ToString()].GetComponent<SpriteText>().Text = key;
					}
				}
				else
				{
					if(key == "-1")
					{
						sc_GuiManager.unityObjects["ScoreName" + (i+1).ToString()].GetComponent<SpriteText>().Text = "Empty";
						sc_GuiManager.unityObjects["ScoreAmount" + (i+1).ToString()].GetComponent<SpriteText>().Text = "0";
					}
					else
					{
						sc_GuiManager.unityObjects["ScoreName" + (i+1).ToString()].GetComponent<SpriteText>().Text = newScoreList[key];
						sc_GuiManager.unityObjects["ScoreAmount" + (i+1).ToString()].GetComponent<SpriteText>().Text = key;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true if _Value beats any entry, not just the lowest one. For scores 500, 300 and -1,
	/// a value of 100 beats -1 and returns true. Every key must parse as an int. Before any good
	/// download there is no list, and no value qualifies.
	/// </summary>
	public bool CheckForNewHighScore(int _Value)
	{
		Debug.Log("Value " + _Value);
		// Reset first so a score that fails the check leaves 0 for submit and share.
		gameHighScore = 0;
		
		// Zero or negative scores never qualify.
		if(_Value > 0 && highScore != null)
		{
			for(int i=0; i<highScore.Count; i++)
			{
				Dictionary<string, string> newScoreList = highScore[i];
				
				foreach (string key in newScoreList.Keys)
				{
					// int.Parse throws on a key that isn't a whole number, such as an empty
					// string.
					int newKey = int.Parse(key);
					if(_Value > newKey)
					{
						gameHighScore = _Value;
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns to the game-over screen, then sends msg as the name with gameHighScore as the score.
	/// </summary>
	public void Input_Game_SubmitHighScoreLogic()
	{
		Debug.Log("Input_Game_SubmitHighScoreLogic");
        sc_GuiManager.unityObjects["Input_Game_PopUpsClose"].SetActive(true);
        sc_GuiManager.unityObjects["Input_Game_Share"].SetActive(true);
		sc_GuiManager.unityObjects["Gui_Game_GameOverScreen"].SetActive(true);
		SubmitHighScore(false);
		
		sc_DataBaseKit.SetHighScore("IronDome", msg, gameHighScore.ToString());
	}
	
	public void Input_Game_SubmitHighScoreTextBoxLogic()
	{
		Debug.Log("Input_Game_SubmitHighScoreTextBoxLogic");
		
		// Opens the keyboard preloaded with the label's text, so typing continues from what is
		// already shown.
		OpenKeyboard(sc_GuiManager.unityObjects["Input_Game_SubmitHighScoreText"].GetComponent<SpriteText>().Text);
	}
	
	/// <summary>
	/// Swaps the game-over screen and its buttons for the name-entry form.
	/// </summary>
	public void Input_Game_SaveHighScoreLogic()
	{
		Debug.Log("Input_Game_SaveHighScoreLogic");
		sc_GuiManager.unityObjects["Input_Game_PopUpsClose"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Game_Share"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Game_SaveHighScore"].SetActive(false);
		sc_GuiManager.unityObjects["Gui_Game_GameOverScreen"].SetActive(false);
		SubmitHighScore(true);
	}
	
	/// <summary>
	/// Hides the game-over screen and its buttons and shows the score list, whose Back button
	/// brings them back because currentState is Game.
	/// </summary>
	public void Input_Game_ViewHighScoreLogic()
	{
		Debug.Log("Input_Game_ViewHighScoreLogic");
		sc_GuiManager.unityObjects["Input_Game_PopUpsClose"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Game_Share"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Game_SaveHighScore"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Game_ViewHighScore"].SetActive(false);
		sc_GuiManager.unityObjects["Gui_Game_GameOverScreen"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Global_HighScoreBack"].SetActive(true);
		sc_GuiManager.unityObjects["Gui_Global_HighScoreList"].SetActive(true);
		
		HighScoreLogic();
	}
	
	public void Input_Game_ShareLogic()
	{
		// When not logged in, this only starts a login; OnLoginCallBack then posts the same
		// message once it succeeds.
		if(!FacebookKit.IsLoggedToFacebook())
		{
			FacebookKit.Login("email, publish_actions");
		}
		else
		{
			FacebookKit.PostToFacebookFeed("My score: " + gameHighScore.ToString(), "https://files.example/ShareIcon.jpg", "Checkout Iron Dome", "http://apps.facebook.com/irondome");
		}
	}
	
	public void OnLoginCallBack(bool isConnected, string _Id)
	{
		// A failed login posts nothing and leaves the player on the same screen.
		if(isConnected)
		{
			FacebookKit.PostToFacebookFeed("My score: " + gameHighScore.ToString(), "https://files.example/ShareIcon.jpg", "Checkout Iron Dome", "http://apps.facebook.com/irondome");
		}
	}
}
