/*
 * Controls one falling missile. Start may push it sideways, then shows its texture and trail. On
 * trigger contact it counts either as intercepted (tag IronDome) or as a floor hit that costs a
 * life and shows the red screen, updating counters on SC_GameLogic. Both paths end in
 * DestroyMissile, which freezes it, spawns an explosion and after one second ends the game once
 * released missiles reach the maximum, then destroys it. OnGameOver stops and hides it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SC_Missile : MonoBehaviour 
{
   	 private SC_GameLogic sc_GameLogic;
	
	 public List<GameObject> missilesTextures;
	 public List<GameObject> missilesMeshs;
	 public List<GameObject> explosions;
	
	 public GameObject missileTrail;
	 public GameObject missileTexture;
	 public GameObject missileMesh; 
	 public GameObject missileScore;
	
    void OnEnable()
    {
        SC_GameLogic.OnGameOver += OnGameOver; 
    }

    void OnDisable()
    {
        SC_GameLogic.OnGameOver -= OnGameOver;
    }

	
	
	private static bool isAnimationActive = false;
	
	/// <summary>
	/// When set, Start pushes the missile left by xForce.
	/// </summary>
	public bool haveXForce;
	public float xForce;
	
	public int missileIndex;
	
	void Awake ()
	{
        if(sc_GameLogic == null)
        {
            sc_GameLogic = GameObject.Find("SC_GameLogic").GetComponent<SC_GameLogic>();
        }
	}
	
	
	void Start ()
	{
		if(haveXForce)
		{
			ADDForce();
		}
        
		missileTexture.SetActive(true);
		missileTrail.SetActive(true);
	}
	
	void Update ()
	{
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "IronDome")
		{
			sc_GameLogic.missileReleased ++;
			sc_GameLogic.killedMissile ++;
			
			// The score popup appears 1 unit right of the missile at z -8.
			Vector3 missilePos = new Vector3(gameObject.transform.position.x+1f, gameObject.transform.position.y, -8);	
			Object.Instantiate(missileScore, missilePos, Quaternion.identity);
			
			GameObject.Find("SC_AudioManager").GetComponent<SC_AudioManager>().PlaySoundEffect("Explosion01");
			StartCoroutine(PlaySound());
			StartCoroutine(DestroyMissile());
		}
		else if(other.name == "Gui_Game_Floor")
		{
			sc_GameLogic.missileReleased ++;
			rigidbody.velocity = transform.up*0;
			// Turning off the collider stops a second trigger from counting this missile again.
			missileMesh.GetComponent<BoxCollider>().enabled = false;
			missileTexture.SetActive(false);
			missileTrail.SetActive(false);
			sc_GameLogic.ReduceLife();
			sc_GameLogic.UpdateBar();
			sc_GameLogic.RedScreen();
			sc_GameLogic.missedMissile ++;
			StartCoroutine(DestroyMissile());
		}
		else
		{
			Debug.LogError("How? " + other.name);
		}
	}
	
	public IEnumerator PlaySound()
	{		
		yield return new WaitForSeconds(0.5f);
	    GameObject.Find("SC_AudioManager").GetComponent<SC_AudioManager>().PlaySoundEffect("SE_Gling");
	}
	
	public IEnumerator DestroyMissile()
	{
		rigidbody.velocity = transform.up*0;
		rigidbody.isKinematic = true;
		missileMesh.GetComponent<BoxCollider>().enabled = false;
		// Integer Random.Range excludes the upper bound, so indexes 0 to 9 are picked and
		// explosions needs at least ten entries.
		Object.Instantiate(explosions [Random.Range(0, 10)], transform.position, Quaternion.identity);
		sc_GameLogic.UpdateBar();
		yield return new WaitForSeconds(1f);
		
		// Checked only after the one-second wait, using the count already raised by
		// OnTriggerEnter.
		if(sc_GameLogic.missileReleased >= sc_GameLogic.maxMissiles)
		{
			sc_GameLogic.GameOver(true);
		}
		Destroy(gameObject);	
	}
	
	public void ADDForce()
	{
		// A negative xForce pushes right instead.
		rigidbody.AddForce(Vector3.left*xForce);
	}
	
	public void OnGameOver()
	{
		rigidbody.velocity = transform.up*0;
		missileMesh.GetComponent<BoxCollider>().enabled = false;
		missileTexture.SetActive(false);
		missileTrail.SetActive(false);
	}

	public void RandomMissile()
	{
		missileTexture.SetActive(true);
	}
}
