/*
 * Draws every registered IGUI from one persistent object, which is created on the first Register.
 * On a resolution change, it first recomputes DGUI sizes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIDrawer : MonoBehaviour
{
	static List<IGUI> drawable = new List<IGUI>();
	/// <summary>
	/// The init flag ensures only one drawer object is ever created.
	/// </summary>
	static bool init = true;
	
	static int width;
	static int height;

	public static void Initialize()
	{
		if (init)
		{
			init = false;
			
			GameObject go = new GameObject("GUIDrawer");
			DontDestroyOnLoad(go);
			go.AddComponent<GUIDrawer>();
		}
	}

	void OnGUI()
	{
		if (Screen.width != width || Screen.height != height)
		{
			width = Screen.width;
			height = Screen.height;
			DGUI.CalculateSizes();
		}
		
		foreach (IGUI d in drawable)
		{
			// The matrix is reset before each drawer, so one drawer's scaling cannot carry into
			// the next.
			GUI.matrix = Matrix4x4.Scale(Vector3.one);
			d.OnDGUI();
		}
	}

	public static void Register(IGUI gui)
	{
		Initialize();
		drawable.Add(gui);
	}

	public static void Unregister(IGUI gui)
	{
		drawable.Remove(gui);
	}
}
