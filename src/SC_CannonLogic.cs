/*
 * Fires bullets from the cannon toward where the player clicks or touches while the game runs.
 * Update lets a shot through only when the game has started, the input lands in the right screen
 * area and a half-second cooldown has passed. It then aims the cannon, takes a bullet from the
 * recycler and starts shootBullet. That coroutine plays the shot sound, launches the bullet, adds
 * the shot to the game logic's bar and destroys the bullet after three seconds. A recycler event
 * keeps the head-up text showing available and total counts.
 */
using UnityEngine;
using System.Collections;
public class SC_CannonLogic : MonoBehaviour {
	
	public Camera camera;

	#region ScriptReference
	private SC_GuiManager sc_GuiManager;
	private SC_GameLogic sc_GameLogic;
	#endregion
	
	public GUIText headUpText;

	public GameObject bulletPrefab;
	public GameObject bulletExitPrefab;
	public GameObject bulletsHolder;
	public GameObject IronDomeCannon;
	SC_ObjectRecycler recycler ;
	int bulletCounter = 0;

	
 	private float currentTime ;
 	private float timeToWait = 0.5f;
	// Use this for initialization
	void Awake(){
	
        if (this.sc_GuiManager == null)
        {
            this.sc_GuiManager = GameObject.Find("SC_GuiManager").GetComponent<SC_GuiManager>();
        }
        if (this.sc_GameLogic == null)
        {
            this.sc_GameLogic = GameObject.Find("SC_GameLogic").GetComponent<SC_GameLogic>();
        }
	}
	void Start () {
		recycler = new SC_ObjectRecycler (bulletPrefab,3);
		// Rewrites the head-up text with the counts the recycler passes whenever it raises this
		// event.
		recycler.onObjectRecyclerChanged += (int available, int total)=>{
			headUpText.text = "Availiable: "+available+", Total: "+total; 
		};
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetMouseButtonDown(0) && sc_GameLogic.isGameStarted )
		{
			Vector3 tmpMouse = Input.mousePosition;
			
			// Clicks in the top eighth of the screen are ignored. With Screen.height 800, 800/8 is
			// 100, so only y below 700 shoots; the touch path has no such check.
			if(tmpMouse.y < (Screen.height-Screen.height/8) )
			{
				// currentTime is shared by the mouse and touch paths, so a shot from either one
				// blocks both for 0.5 seconds.
				if (Time.time > currentTime + timeToWait )
				{
					currentTime = Time.time;
					
					RotateCannon();
					GameObject bullet = recycler.nextFree;
					
					
					bullet.name = "Bullet" + bulletCounter++;
					bullet.transform.parent = bulletsHolder.transform;
					StartCoroutine(shootBullet(bullet, camera.ScreenToWorldPoint (Input.mousePosition)));
				}
			}
		}
		if(Input.touchCount > 0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began && sc_GameLogic.isGameStarted )
			{
				if (Time.time > currentTime + timeToWait )
				{
					currentTime = Time.time;
					
					RotateCannon();
					GameObject bullet = recycler.nextFree;
					
					bullet.name = "Bullet" + bulletCounter++;
					bullet.transform.parent = bulletsHolder.transform;
					StartCoroutine(shootBullet(bullet, camera.ScreenToWorldPoint(Input.GetTouch(0).position)));
				}
			}
		}
	}

	void RotateCannon()
	{
		// Aims from Input.mousePosition in both paths, including touch shots. x is mirrored and
		// height is dropped before turning.
		float xx = camera.ScreenToWorldPoint(Input.mousePosition).x;
		float zz = camera.ScreenToWorldPoint(Input.mousePosition).z;
		
		
		Vector3 targetVector = new Vector3(-1*xx, 0, zz);

		Vector3 cannonPos = new Vector3(transform.position.x, 0, transform.position.z);

		Vector3 targetDir = targetVector - cannonPos;

		float step = 100.0f * Time.deltaTime;

		Vector3 newDir = Vector3.RotateTowards(targetVector, targetDir, step, 0.0f);
		
		IronDomeCannon.transform.rotation = Quaternion.LookRotation(newDir) ;
	}
	private IEnumerator shootBullet(GameObject bullet, Vector3 _WhereToShoot){
		if(sc_GameLogic.isGameStarted)
		{

			//Play SoundFx
			sc_GuiManager.unityObjects["SC_AudioManager"].GetComponent<SC_AudioManager>().PlaySoundEffect("Shoot");
			
			transform.LookAt(new Vector3(_WhereToShoot.x, _WhereToShoot.y, 0));
			
			bullet.transform.position = bulletExitPrefab.transform.position;
			
			bullet.rigidbody.AddForce(transform.forward * 500.0f);
			
			Vector3 _pos = new Vector3(_WhereToShoot.x, _WhereToShoot.y, bullet.transform.position.z);
			
			bullet.transform.LookAt(_pos);
						
			//Update Energy Bar
			sc_GameLogic.shootedMissile++ ;
			sc_GameLogic.UpdateBar();
			
			yield return new WaitForSeconds(3.0f);
			// The bullet may already be gone, for example destroyed two seconds after hitting a
			// missile, and Unity's null check then skips it.
			if(bullet != null && bullet.GetComponent<SphereCollider>() != null)
			{
				bullet.GetComponent<SphereCollider>().enabled = true;
				bullet.rigidbody.velocity = transform.up * 0.0f;
				Destroy(bullet);
			}
			
		}
	}
}
