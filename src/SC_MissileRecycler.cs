using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// nextFree hands out an inactive copy where there is one, else instantiates a new one and grows the
/// list by one. freeObject only deactivates an object; a destroyed copy leaves the list.
/// </summary>
public class SC_MissileRecycler 
{
	private List<GameObject> objectList 			= new List<GameObject>();
	
	private GameObject objectToRecycle;

	public delegate void ObjectRecyclerChangedHandler(int _Available, int _Total);
	public event ObjectRecyclerChangedHandler onObjectRecyclerChanged;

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
			objectList.RemoveAll(o => o == null);
			GameObject obj = objectList.Find(o => !o.activeSelf);
			if(obj == null)
			{
				obj = Object.Instantiate(objectToRecycle) as GameObject;
				objectList.Add(obj);
			}
			obj.SetActive(true);
			if(onObjectRecyclerChanged != null)
			{
				onObjectRecyclerChanged(objectList.FindAll(o => !o.activeSelf).Count, objectList.Count);
			}
			return obj;
		}
	}
	
	public void freeObject(GameObject objectToFree)
	{
		objectToFree.gameObject.SetActive(false);
	}
}
