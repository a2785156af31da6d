/*
 * Runs a team deathmatch match on top of LevelManager. Start either drops to the disconnect state
 * when there is no room or connection, or begins multiplayer setup. Once level sync data arrives,
 * the local player is marked alive and put on a random team, and the master client sets a 15 s
 * warm-up. Each frame the master client advances the shared state timer: warm-up turns into a 480
 * s round started on every client by RPC, and when the round runs out it sums kills per team,
 * awards the winners and ends the game everywhere. Locally, Update handles revive and
 * invulnerability timers and Escape pausing, while OnDGUI picks a screen from level and player
 * state.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeamDeathmatchManager : LevelManager, IGUI
{
	// ORDERING LISTS
	List<PlayerData> blueOrderedPlayerList = new List<PlayerData>();
	List<PlayerData> redOrderedPlayerList = new List<PlayerData>();

		// WINNER
	bool isWinnerOn = true;
	
	
	
	#region UNITY
	void Awake()
	{
		base.Awake();
		
	}
	
	
	void Start()
	{
		DoStartActions();
		
		// With no room or no connection there is nothing to sync with, so the player goes straight
		// to the disconnect state.
		if(PhotonNetwork.room == null || PhotonNetwork.connected==false)
			Disconnect();
		else
			DoMultiplayerActions();
		
	}
	#endregion UNITY
	
	#region ACTIONS
	/// <summary>
	/// LevelManager calls this once level sync data has arrived, so team and timer setup wait until
	/// then.
	/// </summary>
	protected override void OnReceiveLevelSyncData()
	{
		DoTeamDeathmatchActions();
	}
	
	/// <summary>
	/// Only the master client sets the 15 s warm-up end; other clients go by the shared state
	/// timer.
	/// </summary>
	void DoTeamDeathmatchActions()
	{
		//set state end time
		if(IsMasterClient())
			SetStateEnd(15f);
		
		PlayerManager.GetPlayer(PhotonNetwork.player.ID).alive = true;
		AssignToTeam(Team.Random, true);
	
	}
	#endregion ACTIONS
	
	#region UPDATES
	void Update()
	{
				
		// Only the master client moves the match forward, and only once level info is in and the
		// state timer has run out; other clients follow through the RPCs below.
		if(levelState!=LevelState.None)
		if(IsMasterClient())
			if(IsStateTimeOver())
			{
				//if over and playing round -> end the game
				if(levelState == LevelState.PlayingWave)
				{		
					// check for winner

					int blueTotalKills = 0;
					int redTotalKills = 0;

					// Kills are summed over every player in PlayerManager's data; a player on
					// neither team adds to neither total.
					foreach(KeyValuePair<int, PlayerData> current in PlayerManager.me.playerData)
					{
						if(current.Value.team == Team.Blue)
							blueTotalKills += current.Value.kills;

						if(current.Value.team == Team.Red)
							redTotalKills += current.Value.kills;
					}
					
					// Example: Blue 12 kills against Red 9 makes Blue the winner, and each Blue
					// player gets 400 score; equal totals give Team.None, no bonus, and a draw on
					// the end screen.
					if(blueTotalKills>redTotalKills)
					{
						winningTeam = Team.Blue;

						foreach(KeyValuePair<int, PlayerData> current in PlayerManager.me.playerData)
						{
							if(current.Value.team == Team.Blue)
							{
								LevelManager.instance.AddScore(current.Value.ID, 400f, false);
							}
						}

						
					}
					else if(redTotalKills>blueTotalKills)
					{
						winningTeam = Team.Red;

						foreach(KeyValuePair<int, PlayerData> current in PlayerManager.me.playerData)
						{
							if(current.Value.team == Team.Red)
							{
								LevelManager.instance.AddScore(current.Value.ID, 400f, false);
							}
						}


					}
					else
					{
						winningTeam = Team.None;
					}
					
					// The RPC reaches the other clients only, so the master client also calls
					// EndGame locally with the same winner.
					NetworkManager.CallRPCOthers("EndGame", (byte)winningTeam, -1);
					LevelManager.instance.EndGame((byte)winningTeam, -1);
				}
				
				//if warmup start game
				if(levelState == LevelState.WarmUp)
				{
					// The 480 s round length is set before StartGame runs on the other clients and
					// locally.
					SetStateEnd(480f);			
					NetworkManager.CallRPCOthers("StartGame");
					LevelManager.instance.StartGame();
		
				}
			
			}
		
		// This player timer runs on every client: a dead player is revived, and an invulnerable
		// one becomes alive with invulnerability cleared.
		if(IsPlayerStateTimeOver())
		{
			switch(playerState)
			{
			case PlayerState.Dead:
				RevivePlayer(false);
				break;
			case PlayerState.Invulnerable:
				// if the state was invulnerable, set it to alive
				playerState = PlayerState.Alive;
				
				//check invulnerabilty
				PlayerManager.SetInvulnerabality(PhotonNetwork.player.ID, false);
				
				//set buttons
				UpdateButtons();
				break;
			}
		}
		
		// check local stuff
		if(levelState!= LevelState.End && playerState!=PlayerState.Disconnect)
		{
			// Escape toggles pause only while the game hasn't ended and the player isn't
			// disconnected.
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				ToggleGame();
			}		
		}
		
		UpdateScoreboardScroll();
	}

	#endregion UPDATES

	#region GUI
	/// <summary>
	/// Screens are chosen in priority order: missing level info, disconnect, pause, and then, only
	/// while guiOn is set, one per player state.
	/// </summary>
	public override void OnDGUI()
	{
		GUI.skin = skin;
		
		// getting info
		if(levelState == LevelState.None)
			OnGUIGettingInfo();
		// disconnect
		else if(playerState==PlayerState.Disconnect)
		{
			OnGUIDisconnect();
		// pause
		}else if(isPaused)
		{
			OnGUIPause();
		// play stuff	
		}else if(guiOn)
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
	
	void OnGUIPlaying()
	{
		switch(levelState)
		{
		case LevelState.WarmUp:
		case LevelState.PlayingWave:
			// Warm-up and the round both show the same HUD with the time left in the current
			// state.
			OnGUIPlayingWithoutShop(stateRemainingTime);
			break;
		}
	}
	
	void OnGUIPause()
	{
		OnGUIScoreBoard();
		
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
		if(DGUI.Button(10,15,9,2, "RESUME", DGUI.HAlign.LEFT))
		{
			ToggleGame();	
		}
		if(DGUI.Button(21,15,9,2, "LEAVE GAME", DGUI.HAlign.LEFT))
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
		// isWinnerOn starts true, and OK clears it for the rest of this manager's life, while the
		// main menu button stays.
		if(isWinnerOn)
		{
			DGUI.Box(8,7,24,6, string.Empty, DGUI.HAlign.LEFT);
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			switch(winningTeam){
				case Team.None:
					DGUI.Label(8,8.5f, 24,6, "IT'S A DRAW", DGUI.HAlign.LEFT);
					break;
				case Team.Red:
					DGUI.Label(8,8.5f, 24,6, "<color=" + redColorString  + ">RED</color> TEAM WINS", DGUI.HAlign.LEFT);
					break;
				case Team.Blue:
					DGUI.Label(8,8.5f, 24,6, "<color=" + blueColorString + ">BLUE</color> TEAM WINS", DGUI.HAlign.LEFT);

					break;
					
			}
		
			if(DGUI.Button(18,10.5f,4,2, "OK", DGUI.HAlign.LEFT))
			{
				isWinnerOn = false;
			}
		}
		
		if(DGUI.Button(16,15,8,2, "MAIN MENU", DGUI.HAlign.LEFT))
		{
			GoBackToMenu();	
		}
	}
	
	/// <summary>
	/// Both ordered lists are rebuilt from PlayerManager's data on every GUI call, so they always
	/// match current kills.
	/// </summary>
	void OnGUIScoreBoard()
	{

		int blueScore = 0;
		int redScore = 0;

		DGUI.Box(1,1, 38,17, string.Empty, DGUI.HAlign.LEFT);		
		GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;

			// TEAM BLUE ORDER PLAYERLIST
		blueOrderedPlayerList.Clear();
		foreach(KeyValuePair<int, PlayerData> current in PlayerManager.me.playerData)
		{
			if(current.Value.team == Team.Blue)
			{
				blueScore += current.Value.kills;
				//INSERT ORDERED TO ORDERED LIST
				int indexToInsert = -1;
				for(int i=0; i<blueOrderedPlayerList.Count; i++)
				{
					// Each player goes in before the first entry whose kills are no more than
					// theirs, keeping the list in descending order with later arrivals first on
					// ties. Example: inserting 3 into [5, 3] gives [5, 3new, 3]. If no entry
					// qualifies, the player is appended.
					if(current.Value.kills >= blueOrderedPlayerList[i].kills)
					{
						indexToInsert = i;
						break;
					}
				}

				if(indexToInsert >= 0)
				{
					blueOrderedPlayerList.Insert(indexToInsert, current.Value);
				}
				else
				{
					blueOrderedPlayerList.Add(current.Value);
				}

			}
		}

			// TEAM RED ORDER PLAYERLIST
			redOrderedPlayerList.Clear();
		foreach(KeyValuePair<int, PlayerData> current in PlayerManager.me.playerData)
		{
			if(current.Value.team == Team.Red)
			{
				redScore += current.Value.kills;
				//INSERT ORDERED TO ORDERED LIST
				int indexToInsert = -1;
				for(int i=0; i<redOrderedPlayerList.Count; i++)
				{
					if(current.Value.kills >= redOrderedPlayerList[i].kills)
					{
						indexToInsert = i;
						break;
					}
				}

				if(indexToInsert >= 0)
				{
					redOrderedPlayerList.Insert(indexToInsert, current.Value);
				}
				else
				{
					redOrderedPlayerList.Add(current.Value);
				}
				
			}
		}


			// BLUE TEAM TITLE
		GUI.color = blueColor;
		DGUI.Label(3,2, 12,2, "BLUE", DGUI.HAlign.LEFT);
		DGUI.Label(19,2, 2,2, blueScore.ToString(), DGUI.HAlign.CENTER);

			// PLAYER NAME TITLE
		GUI.color = Color.white;
		DGUI.Label(3,3.5f, 12,2, "PLAYER NAME", DGUI.HAlign.LEFT);
		DGUI.Label(17,3.5f, 2,2, "K", DGUI.HAlign.CENTER);
		DGUI.Label(19,3.5f, 2,2, "D", DGUI.HAlign.CENTER);



			// RED TEAM TITLE
		GUI.color = redColor;
		DGUI.Label(21,2, 12,2, "RED", DGUI.HAlign.LEFT);
		DGUI.Label(37,2, 2,2, redScore.ToString(), DGUI.HAlign.CENTER);

			// PLAYER NAME TITLE
		GUI.color = Color.white;
		DGUI.Label(21,3.5f, 12,2, "PLAYER NAME", DGUI.HAlign.LEFT);
		DGUI.Label(35,3.5f, 2,2, "K", DGUI.HAlign.CENTER);
		DGUI.Label(37,3.5f, 2,2, "D", DGUI.HAlign.CENTER);

			// SCROLLABLE VIEW SET

		//MATH.MAX CONSIDERING ALL LISTS NOT ONLY BLUE TEAM LIST
		scoreboardScrollHeight = Mathf.Max(blueOrderedPlayerList.Count, redOrderedPlayerList.Count) * 1.5f * DGUI.GridHeight;
		// The content height is the longer team's row count times 1.5 grid rows, inside a 10-row
		// view. Example: 8 players gives 12 rows, so 2 rows must be scrolled.
		scoreboardScroll = GUI.BeginScrollView(new Rect(0, 5*DGUI.GridHeight, DGUI.GridWidth*40, DGUI.GridHeight * 10), scoreboardScroll, new Rect(0, 5*DGUI.GridHeight, DGUI.GridWidth*39, scoreboardScrollHeight), GUIStyle.none, GUIStyle.none);
							
			// LOOP BLUE TEAM LIST
		for(int i=0; i<blueOrderedPlayerList.Count; i++)
		{
			// orange color for this player name

			// pop up panel
			if(blueOrderedPlayerList[i].ID == PhotonNetwork.player.ID)
			{
				GUI.color = orangeColor;
				// The first row sits at 3.5 + 1.5 = 5 grid rows, the top of the scroll view. The
				// orange box marks the local player's row, and GUI.color goes back to white after
				// each row.
				DGUI.Box(3, 3.5f + (i+1) * 1.5f, 17,2, string.Empty, skin.customStyles[1], DGUI.HAlign.LEFT);
			}
			
			// name
			DGUI.Label(3, 3.5f + (i+1) * 1.5f, 16,2, blueOrderedPlayerList[i].name, DGUI.HAlign.LEFT);
			// kills
			DGUI.Label(17, 3.5f + (i+1) * 1.5f, 2,2, blueOrderedPlayerList[i].kills.ToString(), DGUI.HAlign.CENTER);
			// deaths
			DGUI.Label(19, 3.5f + (i+1) * 1.5f, 2,2, blueOrderedPlayerList[i].deaths.ToString(), DGUI.HAlign.CENTER);
		

			// back to white
			GUI.color = Color.white;	
		}

			// LOOP RED TEAM LIST
		for(int i=0; i<redOrderedPlayerList.Count; i++)
		{
			// orange color for this player name

			// pop up panel
			if(redOrderedPlayerList[i].ID == PhotonNetwork.player.ID)
			{
				GUI.color = orangeColor;
				DGUI.Box(21, 3.5f + (i+1) * 1.5f, 17,2, string.Empty, skin.customStyles[1], DGUI.HAlign.LEFT);
			}
			
			// name
			DGUI.Label(21, 3.5f + (i+1) * 1.5f, 16,2, redOrderedPlayerList[i].name, DGUI.HAlign.LEFT);
			// kills
			DGUI.Label(35, 3.5f + (i+1) * 1.5f, 2,2, redOrderedPlayerList[i].kills.ToString(), DGUI.HAlign.CENTER);
			// deaths
			DGUI.Label(37, 3.5f + (i+1) * 1.5f, 2,2, redOrderedPlayerList[i].deaths.ToString(), DGUI.HAlign.CENTER);
			
			
			// back to white
			GUI.color = Color.white;	
		}
		
		// Closes the scroll view opened before the two row loops, so both team columns scroll
		// together.
		GUI.EndScrollView();				
	}
	#endregion GUI

}
