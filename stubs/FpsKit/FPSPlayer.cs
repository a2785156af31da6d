// Stand-in for the FPS kit's FPSPlayer: the local player's hit points, damage, healing and weapon camera.
using System;
using UnityEngine;

public class FPSPlayer : MonoBehaviour
{
	public static FPSPlayer me;

	public float hitPoints = 100f;
	public float maximumHitPoints = 100f;
	public Camera weaponCam;
	public bool repairSoundOn;

	void Awake() { me = this; }

	// True when this hit takes the player from 1 or more hit points below 1.
	public bool ApplyDamage(float damage, int attackerId, byte team)
	{
		bool wasAlive = hitPoints >= 1f;
		hitPoints = Math.Max(0f, hitPoints - damage);
		return wasAlive && hitPoints < 1f;
	}

	// Raises hit points by amount, up to maximumHitPoints (the second value is not used here).
	public void HealPlayer(float amount, float secondAmount)
	{
		hitPoints = Math.Min(maximumHitPoints, hitPoints + amount);
	}

	public void ToggleRepairSound(bool isOn) { repairSoundOn = isOn; }
}
