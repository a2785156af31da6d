/*
 * Forwards damage dealt to this collider to the player's FPSPlayer, which is found through the
 * main camera's CameraKick.
 */
using UnityEngine;

public class LeanColliderDamage : MonoBehaviour {
	private FPSPlayer FPSPlayerComponent;

	void Start () {
		FPSPlayerComponent = Camera.main.GetComponent<CameraKick>().playerObj.GetComponent<FPSPlayer>();
	}
	
	public void ApplyDamage(float damage){
		FPSPlayerComponent.ApplyDamage( damage, -1, 0);  
	}
}
