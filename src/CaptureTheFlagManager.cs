/*
 * Runs the capture-the-flag mode on top of LevelManager. The master client owns the state timers:
 * a 15-second warm-up, then a 600-second match. When a timer runs out, it broadcasts StartGame or
 * EndGame by RPC and applies the call locally. Every client handles its own death and
 * invulnerability timers. OnDGUI picks a screen from the level and player states, and the
 * scoreboard is rebuilt and sorted by kills on each GUI call.
 */
using UnityEngine;
using System.Collections.Generic;

public class CaptureTheFlagManager : LevelManager, IGUI
{
	public static CaptureTheFlagManager me;
	
	List<PlayerData> blueOrderedPlayerList = new List<PlayerData>();
	List<PlayerData> redOrderedPlayerList = new List<PlayerData>();
	
	bool isWinnerOn = true;

	void Awake()
	{
		base.Awake();

		// me points to the most recently woken instance.
		me = this;
	}

	void Start()
	{
		DoStartActions();

		// Without a room or a connection the mode cannot run, so it goes straight to the
		// disconnect state.
		if (PhotonNetwork.room == null || !PhotonNetwork.connected)
		{
			Disconnect();
		}
		else
		{
			DoMultiplayerActions();
		}
	}

	protected override void OnReceiveLevelSyncData()
	{
		DoCaptureTheFlagActions();
	}

	void DoCaptureTheFlagActions()
	{
		if(IsMasterClient())
		{
			// Only the master client arms the warm-up timer; Update's WarmUp branch starts the
			// match when it expires.
			SetStateEnd(15f);
		}
		
		PlayerManager.GetPlayer(PhotonNetwork.player.ID).alive = true;
		// Puts the local player on a random team once level sync data has arrived.
		AssignToTeam(Team.Random, true);
	}

	void Update()
	{
		// State changes come only from the master client, so every client gets one decision.
		if((levelState != LevelState.None) && IsMasterClient() && IsStateTimeOver())
		{
			if (levelState == LevelState.PlayingWave)
			{
				int red = winsRed;
				int blue = winsBlue;
                Team winner = Team.None;
		
				// Equal wins leave Team.None, which the end screen shows as a draw: 2 to 2 gives a
				// draw.
				if (red > blue)
				{
                    winner = Team.Red;
				}
				else if (blue > red)
				{
                    winner = Team.Blue;
				}
				else
				{
                    winner = Team.None;
				}

				// The RPC goes to the others and then the same call runs locally, so all clients
				// end with the same winner byte.
				NetworkManager.CallRPCOthers("EndGame", (byte)winner, -1);
				LevelManager.instance.EndGame((byte)winner, -1);
			}
			
			if (levelState == LevelState.WarmUp)
			{
				// Warm-up over: the master client sets a 600-second match timer and starts the
				// game everywhere.
				SetStateEnd(600f);
				NetworkManager.CallRPCOthers("StartGame");
                LevelManager.instance.StartGame();
			}
		}

		// The player timer runs on each client: Dead revives the player, and Invulnerable turns
		// back to Alive and clears invulnerability.
		if(IsPlayerStateTimeOver())
		{
			switch (playerState)
			{
			case PlayerState.Dead:
				RevivePlayer(false);
				break;
				
			case PlayerState.Invulnerable:
				playerState = PlayerState.Alive;
				PlayerManager.SetInvulnerabality(PhotonNetwork.player.ID, false);
				UpdateButtons();
				break;
			}
		}

		if(levelState != LevelState.End && playerState != PlayerState.Disconnect)
		{
			// Escape toggles pause unless the match has ended or the player is disconnected.
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				ToggleGame();
			}
		}

		UpdateScoreboardScroll();
	}

	public void Score(Team team)
	{
		int winner = 0;
		switch (team)
		{
		case Team.Red:
			winner = ++winsRed;
			break;

		case Team.Blue:
			winner = ++winsBlue;
			break;
		}

		// The incremented count of the scoring team is at least 1, so any Red or Blue score ends
		// the match; other teams leave winner at 0.
		if(winner >= 1)
		{
			NetworkManager.CallRPCOthers("EndGame", (byte)team, -1);
			LevelManager.instance.EndGame((byte)team, -1);
		}
	}

	public override void OnDGUI()
	{
		GUI.skin = skin;

		// The None state shows info loading; disconnect and pause screens take precedence over the
		// guiOn switch.
		if (levelState == LevelState.None)
		{
			OnGUIGettingInfo();
		}
		else
		{
			if(playerState == PlayerState.Disconnect)
			{
				OnGUIDisconnect();
				return;
			}

			if(isPaused)
			{
				OnGUIPause();
				return;
			}

			if(!guiOn)
				return;

			switch(playerState)
			{
			case PlayerState.Alive:
			case PlayerState.Invulnerable:
				OnGUIPlaying();
				break;
				
			case PlayerState.Spectating:
				OnGUISpectating();
				break;
				
			case PlayerState.Dead:
				OnGUIMultiplayerDeath();
				break;
				
			case PlayerState.End:
				OnGUIEnd();
				break;
			}
		}
	}
	
	void OnGUIPlaying()
	{	
		switch (levelState)
		{
		case LevelState.WarmUp:
		case LevelState.PlayingWave:
			OnGUIPlayingWithoutShop(stateRemainingTime);
			break;
		}
	}

	void OnGUIPause()
	{
		OnGUIScoreBoard();
		
		// The font size is set on the shared skin, so later buttons use it too.
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
		
		if(DGUI.Button(10f, 15f, 9f, 2f, "RESUME", DGUI.HAlign.LEFT))
		{
			ToggleGame();
		}
		
		if(DGUI.Button(21f, 15f, 9f, 2f, "LEAVE GAME", DGUI.HAlign.LEFT))
		{
			GoBackToMenu();
		}
	}

	void OnGUISpectating()
	{
	}
	
	void OnGUIEnd()
	{
		OnGUIScoreBoard();
		
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
		
		// The winner panel stays until OK is pressed; the main menu button remains after that.
		if(isWinnerOn)
		{
			DGUI.Box(8f, 7f, 24f, 6f, string.Empty, DGUI.HAlign.LEFT);
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			switch (winningTeam)
			{
			case Team.None:
				DGUI.Label(8, 8.5f, 24, 6, "IT'S A DRAW", DGUI.HAlign.LEFT);
				break;
				
			case Team.Red:
				DGUI.Label(8, 8.5f, 24, 6, "<color=" + redColorString + ">RED</color> TEAM WINS", DGUI.HAlign.LEFT);
				break;

			case Team.Blue:
				DGUI.Label(8, 8.5f, 24, 6, "<color=" + blueColorString + ">BLUE</color> TEAM WINS", DGUI.HAlign.LEFT);
				break;
			}
			
			if(DGUI.Button(18f, 10.5f, 4f, 2f, "OK", DGUI.HAlign.LEFT))
			{
				isWinnerOn = false;
			}
		}

		if(DGUI.Button(16f, 15f, 8f, 2f, "MAIN MENU", DGUI.HAlign.LEFT))
		{
			GoBackToMenu();
		}
	}

	void OnGUIScoreBoard()
	{
		DGUI.Box(1f, 1f, 38f, 17f, string.Empty, DGUI.HAlign.LEFT);
		
		GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;

		// Each list is an insertion sort in descending order of kills. Because of >=, a newcomer
		// goes before equal scores: [5,3] plus a new 3 gives [5,new 3,old 3].
		blueOrderedPlayerList.Clear();
		foreach (KeyValuePair<int, PlayerData> kv in PlayerManager.me.playerData)
		{
			if (kv.Value.team == Team.Blue)
			{
				int insertAt = -1;
				for (int i = 0; i < blueOrderedPlayerList.Count; i ++)
				{
					if (kv.Value.kills >= blueOrderedPlayerList[i].kills)
					{
						insertAt = i;
						break;
					}
				}

				if (insertAt >= 0)
				{
					blueOrderedPlayerList.Insert(insertAt, kv.Value);
				}
				else
				{
					blueOrderedPlayerList.Add(kv.Value);
				}
			}
		}
		
		redOrderedPlayerList.Clear();
		foreach (KeyValuePair<int, PlayerData> kv in PlayerManager.me.playerData)
		{
			if (kv.Value.team == Team.Red)
			{
				int insertAt = -1;
				for (int i = 0; i < redOrderedPlayerList.Count; i ++)
				{
					if (kv.Value.kills >= redOrderedPlayerList[i].kills)
					{
						insertAt = i;
						break;
					}
				}
				
				if (insertAt >= 0)
				{
					redOrderedPlayerList.Insert(insertAt, kv.Value);
				}
				else
				{
					redOrderedPlayerList.Add(kv.Value);
				}
			}
		}
		
		GUI.color = blueColor;
		DGUI.Label(3f, 2f, 12f, 2f, "BLUE", DGUI.HAlign.LEFT);
		DGUI.Label(19f, 2f, 2f, 2f, winsBlue.ToString(), DGUI.HAlign.CENTER);
		GUI.color = Color.white;
		DGUI.Label(3f, 3.5f, 12f, 2f, "PLAYER NAME", DGUI.HAlign.LEFT);
		DGUI.Label(17f, 3.5f, 2f, 2f, "K", DGUI.HAlign.CENTER);
		DGUI.Label(19f, 3.5f, 2f, 2f, "D", DGUI.HAlign.CENTER);
		GUI.color = redColor;
		DGUI.Label(21f, 2f, 12f, 2f, "RED", DGUI.HAlign.LEFT);
		DGUI.Label(37f, 2f, 2f, 2f, winsRed.ToString(), DGUI.HAlign.CENTER);
		GUI.color = Color.white;
		DGUI.Label(21f, 3.5f, 12f, 2f, "PLAYER NAME", DGUI.HAlign.LEFT);
		DGUI.Label(35f, 3.5f, 2f, 2f, "K", DGUI.HAlign.CENTER);
		DGUI.Label(37f, 3.5f, 2f, 2f, "D", DGUI.HAlign.CENTER);
	
		// Content height is the longer team times 1.5 grid rows: 6 blue and 4 red give 9 rows,
		// which fits the 10-row view without scrolling.
		scoreboardScrollHeight = Mathf.Max(blueOrderedPlayerList.Count, redOrderedPlayerList.Count) * 1.5f * DGUI.GridHeight;
		
		scoreboardScroll = GUI.BeginScrollView(new Rect(0, DGUI.GridHeight * 5, DGUI.GridWidth * 40, DGUI.GridHeight * 10), scoreboardScroll, new Rect(0, DGUI.GridHeight * 5, DGUI.GridWidth * 39, scoreboardScrollHeight), GUIStyle.none, GUIStyle.none);
		
		for(int i = 0; i < blueOrderedPlayerList.Count; i++)
		{
			// Highlights the local player's row with an orange box.
			if (blueOrderedPlayerList[i].ID == PhotonNetwork.player.ID)
			{
				GUI.color = orangeColor;
				DGUI.Box(3f, 3.5f + (i+1) * 1.5f, 17f, 2f, string.Empty, skin.customStyles[1], DGUI.HAlign.LEFT);
			}
			// Row i sits at 3.5 + (i+1)*1.5, so the first row starts at 5, the top of the scroll
			// view.
			DGUI.Label(3f, 3.5f + (i+1) * 1.5f, 16f, 2f, blueOrderedPlayerList[i].name, DGUI.HAlign.LEFT);
			DGUI.Label(17f, 3.5f + (i+1) * 1.5f, 2f, 2f, blueOrderedPlayerList[i].kills.ToString(), DGUI.HAlign.CENTER);
			DGUI.Label(19f, 3.5f + (i+1) * 1.5f, 2f, 2f, blueOrderedPlayerList[i].deaths.ToString(), DGUI.HAlign.CENTER);
			// Resets the color so the highlight does not tint later rows.
			GUI.color = Color.white;
		}
		
		for(int i = 0; i < redOrderedPlayerList.Count; i++)
		{
			if (redOrderedPlayerList[i].ID == PhotonNetwork.player.ID)
			{
				GUI.color = orangeColor;
				DGUI.Box(21f, 3.5f + (i+1)*1.5f, 17f, 2f, string.Empty, skin.customStyles[1], DGUI.HAlign.LEFT);
			}
			DGUI.Label(21f, 3.5f + (i+1)*1.5f, 16f, 2f, redOrderedPlayerList[i].name, DGUI.HAlign.LEFT);
			DGUI.Label(35f, 3.5f + (i+1)*1.5f, 2f, 2f, redOrderedPlayerList[i].kills.ToString(), DGUI.HAlign.CENTER);
			DGUI.Label(37f, 3.5f + (i+1)*1.5f, 2f, 2f, redOrderedPlayerList[i].deaths.ToString(), DGUI.HAlign.CENTER);
			GUI.color = Color.white;
		}
		GUI.EndScrollView();
	}
}
