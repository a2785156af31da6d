using UnityEngine;

// What a bullet hit on a remote player carries to NetworkSWAT.ReceiveDamageFromPlayer.
public class PlayerCollisionInfo
{
	public float damage;
	public int playerID;
	public Team team;
	public string limb;
	public Vector3 direction;
	public int force;
	public Vector3 hitPoint;
	public Vector3 hitNormal;
	public string hitAreaName;
}
