using UnityEngine;

/// <summary>
/// The same pool as SC_MissileRecycler, under the name the cannon uses for its bullets.
/// </summary>
public class SC_ObjectRecycler : SC_MissileRecycler
{
	public SC_ObjectRecycler(GameObject go, int totalObjectAtStart) : base(go, totalObjectAtStart)
	{
	}
}
