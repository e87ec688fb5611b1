/*
 * Connects the game's UI buttons to the game and menu logic. When the GUI manager signals that its
 * objects are initialised, the handler finds each button by name in the manager's unityObjects and
 * registers an input delegate. Each delegate acts only on a TAP event and forwards the call to
 * SC_GameLogic or SC_MenuLogic. The subscription follows the component's enabled state.
 */
using UnityEngine;

public class SC_GameController : MonoBehaviour {

	
	#region ScriptReference
	private SC_GuiManager sc_GuiManager;
	private SC_GameLogic sc_GameLogic;
	private SC_MenuLogic sc_MenuLogic;
	#endregion
	
	/// <summary>
	/// Subscribing on enable and unsubscribing on disable stops the static event from holding and
	/// calling a disabled or destroyed controller.
	/// </summary>
	void OnEnable()
	{
		SC_GuiManager.OnFinishedInitGameObjects += OnFinishedInitGameObjects;
	}
	void OnDisable ()
	{
		SC_GuiManager.OnFinishedInitGameObjects -= OnFinishedInitGameObjects;

	}
	
	/// <summary>
	/// Finds the three logic objects by GameObject name. If a name is not in the scene, Find
	/// returns null and the GetComponent call throws.
	/// </summary>
	void Awake ()
	{
        if (this.sc_GuiManager == null)
        {
            this.sc_GuiManager = GameObject.Find("SC_GuiManager").GetComponent<SC_GuiManager>();
        }
        if (this.sc_GameLogic == null)
        {
            this.sc_GameLogic = GameObject.Find("SC_GameLogic").GetComponent<SC_GameLogic>();
        	
        }
        if (this.sc_MenuLogic == null)
        {
            this.sc_MenuLogic = GameObject.Find("SC_MenuLogic").GetComponent<SC_MenuLogic>();	
        }
	}

	void Update () {
	}
	
	#region Events
	/// <summary>
	/// Must run only after the GUI manager fires its event, because these lookups need its
	/// unityObjects entries. A missing key throws KeyNotFoundException and stops the remaining
	/// registrations.
	/// </summary>
	public void OnFinishedInitGameObjects()
	{
		// The sound control is a UIStateToggleBtn rather than a UIButton, so its handler can read
		// the toggle's state on each tap.
		sc_GuiManager.unityObjects["Input_Game_Sound"].GetComponent<UIStateToggleBtn>().AddInputDelegate(this.Input_Game_Sound);
		sc_GuiManager.unityObjects["Input_Menu_Defend"].GetComponent<UIButton>().AddInputDelegate(this.Input_Menu_Defend);
		sc_GuiManager.unityObjects["Input_Story_Ready"].GetComponent<UIButton>().AddInputDelegate(this.Input_Story_Ready);
		
		sc_GuiManager.unityObjects["Input_Game_PopUpsClose"].GetComponent<UIButton>().AddInputDelegate(this.Input_Game_PopUpsClose);
		
		
		sc_GuiManager.unityObjects["Input_Game_SubmitHighScore"].GetComponent<UIButton>().AddInputDelegate(this.Input_Game_SubmitHighScore);
		// The high-score text box is fetched as a UIButton and gets its own tap handler.
		sc_GuiManager.unityObjects["Input_Game_SubmitHighScoreTextBox"].GetComponent<UIButton>().AddInputDelegate(this.Input_Game_SubmitHighScoreTextBox);
		
		sc_GuiManager.unityObjects["Input_Menu_HighScore"].GetComponent<UIButton>().AddInputDelegate(this.Input_Menu_HighScore);
		sc_GuiManager.unityObjects["Input_Global_HighScoreBack"].GetComponent<UIButton>().AddInputDelegate(this.Input_Global_HighScoreBack);
		sc_GuiManager.unityObjects["Input_Game_SaveHighScore"].GetComponent<UIButton>().AddInputDelegate(this.Input_Game_SaveHighScore);
		sc_GuiManager.unityObjects["Input_Game_ViewHighScore"].GetComponent<UIButton>().AddInputDelegate(this.Input_Game_ViewHighScore);
		sc_GuiManager.unityObjects["Input_Game_Share"].GetComponent<UIButton>().AddInputDelegate(this.Input_Game_Share);
		

	}
	public void Input_Game_Quit(ref POINTER_INFO ptr)
	{
		// Any event other than TAP is ignored, so each button forwards once per tap.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sc_GameLogic.Input_Game_QuitLogic();
		}
	}
	public void Input_Game_Sound(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Passes the toggle's StateName as read at tap time, and the game logic decides from
			// it whether sound is on or off.
			sc_GameLogic.Input_Game_SoundLogic(sc_GuiManager.unityObjects["Input_Game_Sound"].GetComponent<UIStateToggleBtn>().StateName);
		}
	}


	public void Input_Menu_Credit(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sc_MenuLogic.Input_Menu_CreditLogic();
		}
	}
	public void Input_Menu_Defend(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sc_MenuLogic.Input_Menu_DefendLogic();
		}
	}
	public void Input_Story_Story02(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sc_MenuLogic.Input_Story_Story01Logic();
		}
	}
	public void Input_Story_Ready(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sc_MenuLogic.Input_Story_ReadyLogic();
		}
	}
	public void Input_Game_PopUpsClose(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sc_GameLogic.Input_Game_PopUpsCloseLogic();
		}
	}
	
	public void Input_Game_SubmitHighScore(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// These Game-named high-score handlers forward to SC_MenuLogic, not SC_GameLogic.
			sc_MenuLogic.Input_Game_SubmitHighScoreLogic();
		}
	}
	public void Input_Game_SubmitHighScoreTextBox(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sc_MenuLogic.Input_Game_SubmitHighScoreTextBoxLogic();
		}
	}
	public void Input_Menu_HighScore(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sc_MenuLogic.Input_Menu_HighScoreLogic();
		}
	}
	public void Input_Game_Share(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sc_MenuLogic.Input_Game_ShareLogic();
		}
	}
	
	public void Input_Global_HighScoreBack(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sc_MenuLogic.Input_Global_HighScoreBackLogic();
		}
	}
	
	public void Input_Game_SaveHighScore(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sc_MenuLogic.Input_Game_SaveHighScoreLogic();
		}
	}
	
	public void Input_Game_ViewHighScore(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			sc_MenuLogic.Input_Game_ViewHighScoreLogic();
		}
	}
	
	#endregion
}
