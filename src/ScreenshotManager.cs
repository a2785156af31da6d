/*
 * Keeps one persistent instance that, on Z or a right click, waits for the end of the frame and
 * saves a PNG into a folder named for the screen resolution. The file name comes from a counter in
 * PlayerPrefs: S1.png first, then S2.png.
 */
using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// On key down call to this namager, it will save current view as screenshot into hard disk.
/// </summary>
public class ScreenshotManager : MonoBehaviour
{
	public static ScreenshotManager me;
	public bool active = true;
	
	void Start()
	{
		// Only the first active instance survives scene loads. Later or inactive instances destroy
		// themselves.
		if(me == null && active)
		{
			me = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Z) || Input.GetMouseButtonDown(1))
		{
			StartCoroutine(SaveScreenshot());
		}
	}
	
	IEnumerator SaveScreenshot()
	{
		yield return new WaitForEndOfFrame();
		string path = "C:\\Screenshots\\"+"\\" + "Res" + Screen.width +"x"+ Screen.height;
		int pId = PlayerPrefs.GetInt("pId", 1);
		string filename = "S" + pId + ".png";
		Directory.CreateDirectory(path);
		Application.CaptureScreenshot(path + "\\" + filename);
		Debug.Log("Screenshot captured by name " + filename);
		pId++;
		PlayerPrefs.SetInt("pId", pId);
	}
}
