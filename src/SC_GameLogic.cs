/*
 * Runs one round of a missile-defence game: RestartGame resets counters and the HUD, then starts
 * LunchMissile, which places recycled missiles one at a time on a random launch point after the
 * delays listed in timeListForRockets. Other objects drive play through the public methods that
 * report hits (UpdateBar), lost lives (ReduceLife), pop-ups and the red flash, and GameOver ends
 * the round. All of these share isGameStarted; GameOver clears it, so pending launch steps and
 * flashes stop. Every UI element is reached by name through sc_GuiManager.unityObjects, so these
 * names must match tagged scene objects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SC_GameLogic : MonoBehaviour {
	public SC_GuiManager sc_GuiManager;
	[HideInInspector]
	public SC_MissileRecycler sc_MissileRecycler;
	
	/// <summary>
	/// Prefab passed to the missile recycler in Start; recycled missiles are parented under
	/// missileHolder.
	/// </summary>
	public GameObject				missile;
	public GameObject				missileHolder;
	public List<Vector3>			lunchPositions;
	public bool						isGameStarted;
	/// <summary>
	/// Overwritten in Start with the number of entries in timeListForRockets, so the inspector
	/// value has no effect at run time.
	/// </summary>
	public int						maxMissiles = 10;
	public int						currentLife;
	public float					gameTime;
	public int						currentMissiles;
	public int						missedMissile;
	public int						killedMissile;
	public int						shootedMissile;
	public int						missileReleased;

	private bool					isAnimationActive;
	
	/// <summary>
	/// One entry per pop-up message, each a list of lines that ShowPopUp joins with newlines;
	/// filled in Init.
	/// </summary>
	public List<List<string>>	textForPopUp;

	/// <summary>
	/// Position in timeListForRockets of the next launch delay; reset to 0 by RestartGame.
	/// </summary>
	private int timeForRocketsIndex;
	public List<float> timeListForRockets;

	public Material gameBackGround;
	public AnimationClip animationTemp;
	private bool isRedBoxAnimation;

	public delegate void GameOverHandler();
	public static event GameOverHandler OnGameOver;

	void OnEnable(){
		// Subscribed while enabled and removed in OnDisable, so a disabled object receives no
		// score-list callbacks.
		SC_DataBaseKit.OnGetScoreList += OnGetScoreList;	
	}

	void OnDisable(){
		SC_DataBaseKit.OnGetScoreList -= OnGetScoreList;	
	}

	// Use this for initialization
	void Awake () {
		// Falls back to a scene lookup by object name when the field was not assigned in the
		// inspector.
		if(sc_GuiManager == null){
			sc_GuiManager = GameObject.Find("SC_GuiManager").GetComponent<SC_GuiManager>();
		}
		Init();
	}
	
	void Start(){
		// Ties the missile count to the delay list, so each launch reads a delay that exists: a
		// 12-entry list gives 12 missiles.
		maxMissiles = timeListForRockets.Count;
		currentMissiles	= maxMissiles;
		sc_MissileRecycler = new SC_MissileRecycler(missile,10);
	}
	// Update is called once per frame
	void Update () {
		if (isGameStarted){
			// Elapsed whole seconds since RestartGame stored gameTime; for example 75 seconds
			// shows as "1:15".
			TimeSpan t = new TimeSpan(0, 0, (int)Time.time - (int)gameTime);
			sc_GuiManager.unityObjects["Gui_Game_TimeTxt"].GetComponent<SpriteText>().Text = string.Format("{0}:{1:00}", (int)t.TotalMinutes, t.Seconds);
		}
	}

	void Init(){
		textForPopUp = new List<List<string>>();
		
		textForPopUp.Add(new List<string>());
		textForPopUp[textForPopUp.Count-1].Add("A gas station was hit by a rocket putting one male");
		textForPopUp[textForPopUp.Count-1].Add("in critical condition and killing another. ");
		
		textForPopUp.Add(new List<string>());
		textForPopUp[textForPopUp.Count-1].Add(" A mother was driving her 2 kids to preschool when a rocket");
		textForPopUp[textForPopUp.Count-1].Add("hit the car and killed all three of them.");
		
		textForPopUp.Add(new List<string>());
		textForPopUp[textForPopUp.Count-1].Add("A resturant was hit by a rocket killing a total of 23 people and");
		textForPopUp[textForPopUp.Count-1].Add("injuring 10 people. A baby was found in critical condition.");
		
		textForPopUp.Add(new List<string>());
		textForPopUp[textForPopUp.Count-1].Add("A rocket hit a hospital killing 15 people and injuring 24 people.");
		textForPopUp[textForPopUp.Count-1].Add("7 out of the 15 people that were killed were women in labor.");
		
		textForPopUp.Add(new List<string>());
		textForPopUp[textForPopUp.Count-1].Add("A rocket hit a bus that killed all 21 passengers. ");
		
		textForPopUp.Add(new List<string>());
		textForPopUp[textForPopUp.Count-1].Add("A rocket hit a school. 32 children and 5 teachers were killed.");
		textForPopUp[textForPopUp.Count-1].Add("The teachers had spouses and children of their own that are now left alone.");
		
		textForPopUp.Add(new List<string>());
		textForPopUp[textForPopUp.Count-1].Add("A rocket strikes an apartment building completely destroying the building.");
		textForPopUp[textForPopUp.Count-1].Add("70 people have lost their homes and 17 are dead.");
		
		textForPopUp.Add(new List<string>());
		textForPopUp[textForPopUp.Count-1].Add("A rocket hit an office building killing 12 people. ");
		textForPopUp[textForPopUp.Count-1].Add("8 of which have children. ");
		
		textForPopUp.Add(new List<string>());
		textForPopUp[textForPopUp.Count-1].Add("The airport was hit by a rocket. No more transportation");
		textForPopUp[textForPopUp.Count-1].Add("in or out of the country. 44 dead and 52 injured.");
		
		textForPopUp.Add(new List<string>());
		textForPopUp[textForPopUp.Count-1].Add("A house was hit by a rocket killing them mother and father of 5 kids.");
	}

	/// <summary>
	/// Moves the given missile to a randomly chosen launch position, then lets UpdateBackground
	/// pick the scene for the current missileReleased value.
	/// </summary>
	IEnumerator shootMissile(GameObject _Missile, List<Vector3> _LunchPositions){
		int _rand = UnityEngine.Random.Range (0, _LunchPositions.Count);
		
		_Missile.transform.position = _LunchPositions[_rand];
		UpdateBackground ();
		yield return new WaitForSeconds (4f);
	}

	/// <summary>
	/// Each call uses up one missile, waits that missile's delay, launches it and starts the next
	/// call, so launches form a chain. With delays {2, 1.5, 3}, missiles appear 2, 3.5 and 6.5
	/// seconds after the restart. The chain ends when currentMissiles reaches 0 or when
	/// isGameStarted is cleared.
	/// </summary>
	public IEnumerator LunchMissile(){
		if (isGameStarted){
			if (currentMissiles > 0){
				currentMissiles--;
				
				yield return new WaitForSeconds (timeListForRockets[timeForRocketsIndex++]);
				// Checked again after the wait because GameOver may have run meanwhile; in that
				// case the missile is not launched and the chain stops.
				if (isGameStarted){
					GameObject go = sc_MissileRecycler.nextFree;
					go.transform.parent = missileHolder.transform;
					StartCoroutine(shootMissile(go,lunchPositions));
					StartCoroutine(LunchMissile());
				}
			}else{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Resets every counter and the HUD to a fresh round; it must run before LunchMissile, since
	/// the launch chain depends on isGameStarted, currentMissiles and timeForRocketsIndex.
	/// </summary>
	public void RestartGame(){
		Debug.Log("Restart Game");
		gameTime 			= Time.time;
		currentMissiles		= maxMissiles;
		missedMissile		= 0;
		killedMissile		= 0;
		shootedMissile		= 0;
		missileReleased		= 0;
		timeForRocketsIndex = 0;
		currentLife			= 5;
		
		//Init Gameplay
		sc_GuiManager.unityObjects["Gui_Game_Sand"].GetComponent<PackedSprite>().PlayAnim("00");
		sc_GuiManager.unityObjects["Gui_Game_MissileTxt"].GetComponent<SpriteText>().Text = shootedMissile.ToString();
		sc_GuiManager.unityObjects["Gui_Game_RocketTxt"].GetComponent<SpriteText>().Text = killedMissile.ToString();
		sc_GuiManager.unityObjects["Gui_Game_ScoreTxt"].GetComponent<SpriteText>().Text = "0";
		// Only the first background is shown; the loop below hides the other four, which
		// UpdateBackground later fades in.
		sc_GuiManager.unityObjects["Gui_Game_Background00"].SetActive(true);
		sc_GuiManager.unityObjects["Gui_Game_Background00"].GetComponent<Animator>().enabled = true;
		sc_GuiManager.unityObjects["Gui_Game_Background00"].GetComponent<Animator>().Play("BackgroundInit");
		StartCoroutine(PlayPlaceAnimation("00"));
		for(int i=1;i<5;i++){
			sc_GuiManager.unityObjects["Gui_Game_Background0"+i.ToString()].SetActive(false);
		}
		// Shows the five life icons Gui_Game_Life00 to Gui_Game_Life04, matching currentLife = 5.
		for (int i = 0; i < 5; i++){
			sc_GuiManager.unityObjects["Gui_Game_Life0"+i.ToString()].SetActive(true);
			sc_GuiManager.unityObjects["Gui_Game_Life0"+i.ToString()].GetComponent<PackedSprite>().PlayAnim("Alive");
		}
		isGameStarted = true;		
		StartCoroutine(LunchMissile());
	}

	/// <summary>
	/// Shows the place animation with the given name for 2 seconds, then hides it.
	/// </summary>
	public IEnumerator PlayPlaceAnimation(string _PackedAnimationName){
		sc_GuiManager.unityObjects["Gui_Game_WorldPlace"].SetActive(true);
		sc_GuiManager.unityObjects["Gui_Game_WorldPlace"].GetComponent<PackedSprite>().PlayAnim(_PackedAnimationName);
		yield return new WaitForSeconds(2f);
		sc_GuiManager.unityObjects["Gui_Game_WorldPlace"].SetActive(false);
	}

	/// <summary>
	/// The icon index is currentLife - 1 taken before the decrement, so with 5 lives the icon
	/// Gui_Game_Life04 dies first. Losing the last life ends the round as a loss. Otherwise the
	/// round is won when missileReleased equals maxMissiles.
	/// </summary>
	public void ReduceLife(){
			if (isGameStarted){
			sc_GuiManager.unityObjects["Gui_Game_Life0"+(currentLife-1).ToString()].GetComponent<PackedSprite>().PlayAnim("Dead");
			currentLife--;
			if (currentLife <= 0){
				GameOver(false);
			}else if (missileReleased == maxMissiles){
				GameOver(true);
			}
		}
	}

	public void Input_Game_QuitLogic(){
		sc_GuiManager.unityObjects["SC_AudioManager"].GetComponent<SC_AudioManager>().PlaySoundEffect("SE_Click");
		Debug.Log("Input_Game_QuitLogic");
	}

	public void Input_Game_SoundLogic(string _Name){
		Debug.Log("Input_Game_SoundLogic " + _Name);
		// "On" mutes and "Off" turns sound back on.
		if (_Name == "On"){
			sc_GuiManager.unityObjects["SC_AudioManager"].GetComponent<SC_AudioManager>().MuteSounds();
		}else if (_Name == "Off"){
			sc_GuiManager.unityObjects["SC_AudioManager"].GetComponent<SC_AudioManager>().SetSound(true);
		}
		sc_GuiManager.unityObjects["SC_AudioManager"].GetComponent<SC_AudioManager>().PlaySoundEffect("SE_Click");
	}

	public void Input_Game_PopUpsCloseLogic(){
		sc_GuiManager.unityObjects["SC_AudioManager"].GetComponent<SC_AudioManager>().PlaySoundEffect("SE_Click");
		sc_GuiManager.unityObjects["Input_Game_PopUpsClose"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Game_Share"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Game_ViewHighScore"].SetActive(false);
		sc_GuiManager.unityObjects["Input_Game_SaveHighScore"].SetActive(false);
		sc_GuiManager.unityObjects["Gui_Game_GameOverScreen"].SetActive(false);
		// Closing the game-over pop-up starts a new round straight away.
		isGameStarted = true;
		RestartGame();
	}

	public void GameOver(bool _IsWon){
		// Cleared first so that launch steps and red flashes still waiting see the round has
		// ended.
		isGameStarted = false;
		sc_GuiManager.unityObjects["Input_Game_PopUpsClose"].SetActive(true);
		sc_GuiManager.unityObjects["Input_Game_Share"].SetActive(true);
		sc_GuiManager.unityObjects["Gui_Game_RedBox"].SetActive(false);
		Debug.Log("Game Over " + _IsWon);
		if (OnGameOver != null) {
			OnGameOver ();	
		}
		// Each hit adds 110 and each shot costs 10: 5 hits from 8 shots give 550 - 80 = 470.
		float curScore = killedMissile*110f - shootedMissile*10f;
		sc_GuiManager.unityObjects["Gui_Game_GameOverScreen"].SetActive(true);
		sc_GuiManager.unityObjects["Gui_Game_GameOverScreenTime"].GetComponent<SpriteText>().Text = ((int)(Time.time - gameTime)).ToString();
		sc_GuiManager.unityObjects["Gui_Game_GameOverScreenMissed"].GetComponent<SpriteText>().Text = shootedMissile.ToString();
		sc_GuiManager.unityObjects["Gui_Game_GameOverScreenHit"].GetComponent<SpriteText>().Text = killedMissile.ToString();
		sc_GuiManager.unityObjects["Gui_Game_GameOverScreenScore"].GetComponent<SpriteText>().Text = curScore.ToString();

		// PlayerPrefs.GetFloat returns 0 when no key is stored, so the first positive score
		// becomes the saved high score; a tie keeps the stored value.
		float checkHighScore = PlayerPrefs.GetFloat("HighScore");
		if (checkHighScore >= curScore){
			sc_GuiManager.unityObjects["Gui_Game_GameOverScreenHighScore"].GetComponent<SpriteText>().Text = checkHighScore.ToString();
		}else{
			sc_GuiManager.unityObjects["Gui_Game_GameOverScreenHighScore"].GetComponent<SpriteText>().Text = curScore.ToString();
			PlayerPrefs.SetFloat("HighScore",curScore);
		}
		
		// The menu logic decides whether the score qualifies for the score list, which chooses
		// between the save and view buttons.
		if (sc_GuiManager.unityObjects["SC_MenuLogic"].GetComponent<SC_MenuLogic>().CheckForNewHighScore((int)curScore)){
			sc_GuiManager.unityObjects["Input_Game_SaveHighScore"].SetActive(true);
		}else{
			sc_GuiManager.unityObjects["Input_Game_ViewHighScore"].SetActive(true);
		}

		// Removes every missile still in the scene that carries the MissileParent tag.
		GameObject[] tempMissiles = GameObject.FindGameObjectsWithTag("MissileParent");
		foreach (GameObject _tempMissile in tempMissiles) {
			Destroy(_tempMissile);
		}
	}

	public IEnumerator ShowPopUp()
	{
		// Calls that arrive while a pop-up is showing are dropped, not queued.
		if (!isAnimationActive){
			isAnimationActive = true;
			int _rand = UnityEngine.Random.Range (0, textForPopUp.Count);
			string _toPrint = string.Empty;
			for (int i=0;i<textForPopUp[_rand].Count;i++){
				_toPrint += textForPopUp[_rand][i] + Environment.NewLine;
			}
			sc_GuiManager.unityObjects["Gui_Game_PopUpTxt"].GetComponent<SpriteText>().Text = _toPrint;
			
			sc_GuiManager.unityObjects["Gui_Game_PopUpBG"].SetActive(true);
			yield return new WaitForSeconds(2.5f);
			sc_GuiManager.unityObjects["Gui_Game_PopUpBG"].SetActive(false);
			isAnimationActive = false;
		}
	}

	public void  PopUpAnimation(){
		StartCoroutine(ShowPopUp());
	}
	
	public void UpdateBar(){
		float curScore = killedMissile*110 - shootedMissile*10;
		sc_GuiManager.unityObjects["Gui_Game_MissileTxt"].GetComponent<SpriteText>().Text = shootedMissile.ToString();
		sc_GuiManager.unityObjects["Gui_Game_RocketTxt"].GetComponent<SpriteText>().Text = killedMissile.ToString();
		sc_GuiManager.unityObjects["Gui_Game_ScoreTxt"].GetComponent<SpriteText>().Text = curScore.ToString();
	}

	/// <summary>
	/// Chooses the background from missileReleased: 0-5 uses Background00, 6-15 uses 01, 16-30 uses
	/// 02, 31-50 uses 03 and 51-80 uses 04. Each branch runs only while its target is inactive, so
	/// a band change triggers one fade. From 81 up nothing changes.
	/// </summary>
	public void UpdateBackground(){
		if (isGameStarted){
			if (missileReleased >= 0 && missileReleased < 6 && sc_GuiManager.unityObjects["Gui_Game_Background00"].activeSelf == false){
				StartCoroutine(FadeAnimation("Gui_Game_Background00","Gui_Game_Background04"));
				StartCoroutine(PlayPlaceAnimation("00"));
			}else if (missileReleased >= 6 && missileReleased < 16 && sc_GuiManager.unityObjects["Gui_Game_Background01"].activeSelf == false){
				StartCoroutine(FadeAnimation("Gui_Game_Background01","Gui_Game_Background00"));
				StartCoroutine(PlayPlaceAnimation("01"));
			}else if (missileReleased >= 16 && missileReleased < 31 && sc_GuiManager.unityObjects["Gui_Game_Background02"].activeSelf == false){
				sc_GuiManager.unityObjects["Gui_Game_Sand"].GetComponent<PackedSprite>().PlayAnim("01");
				StartCoroutine(FadeAnimation("Gui_Game_Background02","Gui_Game_Background01"));
				StartCoroutine(PlayPlaceAnimation("02"));
			}else if (missileReleased >= 31 && missileReleased < 51 && sc_GuiManager.unityObjects["Gui_Game_Background03"].activeSelf == false){
				sc_GuiManager.unityObjects["Gui_Game_Sand"].GetComponent<PackedSprite>().PlayAnim("00");
				StartCoroutine(FadeAnimation("Gui_Game_Background03","Gui_Game_Background02"));
				StartCoroutine(PlayPlaceAnimation("03"));
			}else if (missileReleased >= 51 && missileReleased < 81 && sc_GuiManager.unityObjects["Gui_Game_Background04"].activeSelf == false){
				StartCoroutine(FadeAnimation("Gui_Game_Background04","Gui_Game_Background03"));
				StartCoroutine(PlayPlaceAnimation("04"));
			}
		}
	}

	/// <summary>
	/// Fades one background in and another out over 1.2 seconds. It then hides the outgoing one and
	/// turns off both animators, so neither replays its clip.
	/// </summary>
	public IEnumerator FadeAnimation(string _FadeIn, string _FadeOut){
		
		sc_GuiManager.unityObjects[_FadeIn].SetActive(true);
		sc_GuiManager.unityObjects[_FadeIn].GetComponent<Animator>().enabled = true;
		sc_GuiManager.unityObjects[_FadeIn].GetComponent<Animator>().Play("BackgroundIn");

		sc_GuiManager.unityObjects[_FadeOut].GetComponent<Animator>().enabled = true;
		sc_GuiManager.unityObjects[_FadeOut].GetComponent<Animator>().Play("BackgroundOut");
		yield return new WaitForSeconds(1.2f);
		sc_GuiManager.unityObjects[_FadeOut].SetActive(false);
		sc_GuiManager.unityObjects[_FadeIn].GetComponent<Animator>().enabled = false;
		sc_GuiManager.unityObjects[_FadeOut].GetComponent<Animator>().enabled = false;
	}

	public void RedScreen(){
		StartCoroutine(RedScreenEnumerator());
	}

	public IEnumerator RedScreenEnumerator(){
		// Same guard as ShowPopUp: extra requests during a flash are ignored, and none start once
		// the round has ended.
		if (!isRedBoxAnimation && isGameStarted){
			isRedBoxAnimation = true;
			sc_GuiManager.unityObjects["Gui_Game_RedBox"].SetActive(true);
			yield return new WaitForSeconds(1.25f);
			sc_GuiManager.unityObjects["Gui_Game_RedBox"].SetActive(false);
			isRedBoxAnimation = false;
		}
	}

	/// <summary>
	/// Shows the view-scores button whenever a score list arrives outside a running round, whether
	/// or not the request succeeded.
	/// </summary>
	public void OnGetScoreList(bool isSuccess, List<Dictionary<string,string>> scoreList){
		if (!isGameStarted){
			sc_GuiManager.unityObjects["Input_Game_ViewHighScore"].SetActive(true);
		}
	}
}
