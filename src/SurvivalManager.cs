/*
 * Survival level manager: exposes the latest awakened instance through me, counts killed zombies,
 * and speeds up time between waves.
 */
using UnityEngine;

public class SurvivalManager : LevelManager
{
	public static SurvivalManager me;
	public float fastBreakTimeScale = 4f;
	[HideInInspector]
	public int killedZombies;

	void Awake()
	{
		base.Awake();
		me = this;
	}

	public void IncrementKilledZombies()
	{
		killedZombies++;
	}

	// Held skip button: the break between waves runs faster.
	public void ToggleFastBreak(bool isOn)
	{
		// Releasing the button, or any other level state, sets time back to normal speed 1.
		Time.timeScale = (isOn && levelState == LevelState.BetweenWaves) ? fastBreakTimeScale : 1f;
	}
}
