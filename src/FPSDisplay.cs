/*
 * Smooths frame time into a shared static string, which OnGUI_ draws at the top left.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	public static string fpsString;

	private float deltaTime;

	private float msec;
	private float fps;

	void Update_() {
		// Moves 10% toward each new frame time: 0.020 with a 0.030 frame becomes 0.021.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		msec = deltaTime * 1000.0f;
		fps = 1.0f / deltaTime;

		fpsString = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
	}

	void OnGUI_ () {
		GUI.Label(new Rect(0, 0, 300, 30), fpsString);
	}
}
