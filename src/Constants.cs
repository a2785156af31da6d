using UnityEngine;

public class Constants
{
	// Ping bands in ms, ascending: above [1] the meter drops a step, above [3] it is at its lowest.
	public static readonly int[] PingLimits = new int[] { 100, 200, 300, 400 };

	// Pad button bound to repair, stored as InputControl reads it.
	public static int JKeyRepair
	{
		get { return PlayerPrefs.GetInt(Strings.JKeyRepair); }
	}
}
