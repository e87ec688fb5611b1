using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each nextFree call instantiates a new active copy and grows the list by one. freeObject only
/// deactivates an object.
/// </summary>
public class SC_MissileRecycler 
{
	private List<GameObject> objectList 			= new List<GameObject>();
	
	private GameObject objectToRecycle;

	public SC_MissileRecycler(GameObject go, int totalObjectAtStart)
	{
		objectToRecycle = go;
		for(int i=0; i < totalObjectAtStart; i++)
		{
			GameObject obj = Object.Instantiate(go) as GameObject;
			obj.gameObject.SetActive(false);
			objectList.Add(obj);
		}
	}
	
	public GameObject nextFree
	{
		get
		{
			GameObject obj = Object.Instantiate(objectToRecycle) as GameObject;
			objectList.Add(obj);
			obj.SetActive(true);
			return obj;
		}
	}
	
	public void freeObject(GameObject objectToFree)
	{
		objectToFree.gameObject.SetActive(false);
	}
}
