/*
 * Keeps a single audio player alive across scene loads. It has one background source, a pool of
 * effect sources on its own GameObject, and a fixed bank of clips loaded from Resources. The first
 * instance to reach Start builds all of this, and later instances destroy their GameObject. The
 * static sound and sfx flags gate effects; SetSound and SetSfx save them to PlayerPrefs, and
 * GetSound and GetSfx read them back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class SC_AudioManager : MonoBehaviour {

	private bool shouldCallOnLevelWasLoaded = false;
	private static bool isInstantiate = false;
	
	public static bool sfx = true;

	public static bool sound = true ;
	static Dictionary<string , AudioClip>soundBank;
	public  static List<AudioSource> audioSources;
	public static AudioSource backgroundAudioSource;
	public bool shouldRepeat = false;
	public int audioSourceAmount = 1;
	
	//This will call on the start of  of the first GUI manager and won't be changed again untill the game is over
	void Start()
	{
		if(!isInstantiate)
		{
			// Init forces sound to true, so a saved "off" setting only takes effect if GetSound is
			// called after this.
			Init();
			isInstantiate = true;
			shouldCallOnLevelWasLoaded = true;
			DontDestroyOnLoad(this);
		}
		else
			{Destroy(this.gameObject);}
	}
	void Update () {
		
	}
	public void OnLevelWasLoaded () {
		
	}
	

	public void Init()
	{
		backgroundAudioSource =this.gameObject.AddComponent<AudioSource>();
		audioSources = new List<AudioSource>();
		for(int i = 0 ; i < audioSourceAmount ; i++)
			{audioSources.Add(this.gameObject.AddComponent<AudioSource>());}
		InstantiateMenuBankSound();
	 	sound=true;
	}
	public void InstantiateMenuBankSound()
	{
		Debug.Log ("InstantiateBankSound");
		
		soundBank = new Dictionary<string, AudioClip>(); 		
												
		// Resources.Load returns null for a path it can't find, so a missing file stays in the
		// bank as a null clip. Calling this method again replaces the whole dictionary, so Add
		// never meets a duplicate key.
		soundBank.Add("SE_Click" , Resources.Load("Sounds/SE_Click")  as AudioClip) ;
		soundBank.Add("Alarm" , Resources.Load("Sounds/Alarm")  as AudioClip) ;
		soundBank.Add("Shoot" , Resources.Load("Sounds/Shoot")  as AudioClip) ;
		soundBank.Add("Explosion01" , Resources.Load("Sounds/Explosion01")  as AudioClip) ;
		soundBank.Add("SE_Gling" , Resources.Load("Sounds/SE_Gling")  as AudioClip) ;
	}
	/// <summary>
	/// Plays only while both sound and effects are on. Uses the first idle source only; if every
	/// pooled source is busy the effect is dropped, and an unknown name throws KeyNotFoundException.
	/// </summary>
	public void PlaySoundEffect (string _SoundtoPlay)
	{
		if(sound && sfx)
		{
			foreach (AudioSource ac in audioSources)   
			{
				if(!ac.isPlaying)
				{
					ac.clip = soundBank[_SoundtoPlay];
					
					// Each clip gets its own volume: "Shoot" plays at 0.2 and "SE_Gling" at 0.15,
					// while "SE_Click" and "Explosion01" fall through to 1.0.
					if(_SoundtoPlay == "Shoot")
					{ac.volume = 0.2f;}
					else if(_SoundtoPlay == "Alarm")
					{ac.volume = 0.2f;}
					else if(_SoundtoPlay == "SE_Gling")
					{ac.volume = 0.15f;}
					else
					{ac.volume = 1.0f;}
					ac.Play() ;
					
					break;
				}
			}
		}
	}
	
	public void PlayBackgroundSound (string _SoundtoPlay)
	{
		StartCoroutine(PlayBackgroundSoundEnumerator(_SoundtoPlay));
	}
	
	public IEnumerator PlayBackgroundSoundEnumerator(string _SoundtoPlay)
	{
		backgroundAudioSource.clip = soundBank[_SoundtoPlay];
		backgroundAudioSource.Play() ;
		// shouldRepeat is read only after the clip ends, so setting it mid-clip decides whether
		// another play starts. Each repeat runs in a new coroutine.
		yield return new WaitForSeconds(backgroundAudioSource.clip.length);
		if(shouldRepeat)
			{StartCoroutine(PlayBackgroundSoundEnumerator(_SoundtoPlay));}
	}
	
	public void MuteSounds(){
		
		// Only the flag changes here; unlike SetSound, nothing is written to PlayerPrefs, so a
		// later GetSound restores the saved setting.
		sound = false;

		backgroundAudioSource.Stop() ;
		for (int i = 0 ; i < audioSources.Count; i++)   
		{audioSources[i].Stop() ;}
	}	

	public void SetSound ( bool _IsActive )
	{
		sound = _IsActive ;
		PlayerPrefs.SetString("Sound" , _IsActive.ToString());
	}
	public void GetSound ( )
	{
		// bool.ToString saved "True" or "False". Only an exact "False" turns sound off, so a key
		// that was never saved reads as on.
		if(PlayerPrefs.GetString("Sound") == "False"){sound = false;}
		else{sound = true;}
	}
	
	public void SetSfx ( bool _IsActive )
	{
		sfx = _IsActive ;
		PlayerPrefs.SetString("Sfx" , _IsActive.ToString());
	}
	public void GetSfx ( )
	{
		if(PlayerPrefs.GetString("Sfx") == "False"){sfx = false;}
		else{sfx = true;}
	}
}
