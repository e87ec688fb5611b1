using UnityEngine;

public class SC_DestroyScore : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Not called from this script; it takes no arguments and removes the whole object.
	/// </summary>
	void DestroyObject()
	{ 
		Destroy(this.gameObject);
	} 
}
