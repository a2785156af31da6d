/*
 * Keeps a short scrolling game log as newline-terminated text and draws it through the IGUI
 * registration with GUIDrawer. AddText appends lines and restarts the timer, Update drops the
 * oldest line every two seconds, and OnDGUI shows the log only during active, unpaused play with
 * the shop closed.
 */
using UnityEngine;

public class GameLogManager : MonoBehaviour, IGUI
{
	public	static	GameLogManager me;

	public	GUISkin	skin;

	private	string			gameLogText = string.Empty;

	private	float			lastDeleted;

	void	Awake()
	{
		me = this;

		lastDeleted = Time.time;

		GUIDrawer.Register(this);
	}

	void	OnDestroy()
	{
		GUIDrawer.Unregister(this);
	}

	void	Update()
	{
		// AddText also resets lastDeleted, so three lines added at t=0 are removed one by one near
		// t=2, 4 and 6.
		if (Time.time - lastDeleted > 2.0f && gameLogText.Length > 0)
		{
			lastDeleted = Time.time;
			DeleteLineFromGameLog();
		}
	}

	void	DeleteLineFromGameLog()
	{
		int i = gameLogText.IndexOf("\n");
		
		if (i != -1 && gameLogText.Length > i)
		{
			gameLogText = gameLogText.Substring(i + 1);
		}
	}

    public void OnDGUI()
	{
		GUI.skin = skin;

		GUI.skin.customStyles[4].fontSize = DGUI.FontSizeLarge;

		if (gameLogText.Length > 0 && LevelManager.instance.levelState !=	LevelState.End && 
										LevelManager.instance.levelState !=	LevelState.Paused && 
										LevelManager.instance.isPaused == false &&
										LevelManager.instance.shopManager.isShopOn == false
										)
		{
			GUI.Label(DGUI.Rect(14.0f, 3.5f, 25.5f, 5.0f, DGUI.HAlign.LEFT), gameLogText, skin.customStyles[4]);
		}
	}

	public	void	AddText(string text)
	{
		lastDeleted	=	Time.time;
		gameLogText += text + "\n";
	}

	public	void	ClearLog()
	{
		gameLogText = string.Empty;
	}
}
