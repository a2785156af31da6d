/*
 * Receives animation events by method name; only Scream acts, while the others give their events a
 * receiver.
 */
using UnityEngine;

public class AnimEvents : MonoBehaviour {

	public AudioClip scream;

	private void ClimbTopCheck(){
	}
	
	private void ClifCheck(){
	}

	private void JumpInTheAir(int addForce){
	}

	private void Scream()
	{
		GetComponent<AudioSource>().clip = scream;
		// The delay is 1 - timeScale, so at timeScale 0.5 the scream starts after 0.5 s.
		GetComponent<AudioSource>().PlayDelayed((1f) - Time.timeScale);
	}

	private void AttackPlayer(int force){
	}

	private void DeathAnimFinish(){
	}
}
