/*
 * When a bullet hits a trigger tagged "Missile", it turns off its sphere collider, stops moving,
 * and destroys itself two seconds later.
 */
using UnityEngine;
using System.Collections;
public class SC_Bullet : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public IEnumerator DestroyBulletEnumerator(){
		yield return new WaitForSeconds(0.1f);
	}
	
	void OnTriggerEnter(Collider other){
		if (other.tag == "Missile"){
			StartCoroutine(DestroyBullet ());
		}
	}
	
	public IEnumerator DestroyBullet(){
		// Turning the collider off first stops the halted bullet from triggering again during the
		// wait.
		GetComponent<SphereCollider>().enabled = false;
		transform.rigidbody.velocity = Vector3.zero;

		yield return new WaitForSeconds(2.0f);
		Destroy(gameObject);
	}
}
