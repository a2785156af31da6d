using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Infection mode: a 15 s warm-up, then a 600 s round. When time runs out, the round always ends
/// with Blue as the winning team.
/// </summary>
public class ZombieInfectionManager : LevelManager, IGUI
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
		
		if(PhotonNetwork.room == null || PhotonNetwork.connected==false)
			Disconnect();
		else
			DoMultiplayerActions();
		
	}
	#endregion UNITY
	
	#region ACTIONS
	protected override void OnReceiveLevelSyncData()
	{
		DoZombieInfectionActions();
	}
	
	/// <summary>
	/// The first player to sync joins Red (infected) when Red has no one. Everyone after that joins
	/// Blue (soldiers).
	/// </summary>
	void DoZombieInfectionActions()
	{
		//set state end time
		if(IsMasterClient())
			SetStateEnd(15f);
		
		PlayerManager.GetPlayer(PhotonNetwork.player.ID).alive = true;
		// This depends on team data already being synced; if two players join at the same moment,
		// both may see Red as empty.
		if(!PlayerManager.HasAnyoneInTeam(Team.Red))
			AssignToTeam(Team.Red, true);
		else
			AssignToTeam(Team.Blue, true);
	
	}
	#endregion ACTIONS
	
	#region UPDATES
	void Update()
	{
		// Only the master client moves the state on, and only after sync data has arrived.
		if(levelState!=LevelState.None)
		if(IsMasterClient())
			if(IsStateTimeOver())
			{
				//if over and playing round -> end the game
				if(levelState == LevelState.PlayingWave)
				{		
					
					// The winner sent is always Blue, the same to every client, whatever the
					// teams hold.
					NetworkManager.CallRPCOthers("EndGame", (byte)Team.Blue, -1);
					LevelManager.instance.EndGame((byte)Team.Blue, -1);
				}
				
				//if warmup start game
				else if(levelState == LevelState.WarmUp)
				{
					// The round timer is set before StartGame is sent, so the round lasts 600 s.
					SetStateEnd(600f);			
					NetworkManager.CallRPCOthers("StartGame");
					LevelManager.instance.StartGame();
					
				}
			
			}
		
		// The local player's timer: the dead revive, and the invulnerable lose their protection.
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
			// Escape does nothing after the game ends or after a disconnect.
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				ToggleGame();
			}		
		}

			// SCROLLABLE LIST
		UpdateScoreboardScroll();
	}

	#endregion UPDATES

	#region GUI
	/// <summary>
	/// Getting info comes before disconnect, then pause; the play screens show only when guiOn is
	/// set.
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
		if(isWinnerOn)
		{
			DGUI.Box(8,7,24,6, string.Empty, DGUI.HAlign.LEFT);
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			switch(winningTeam){
				case Team.None:
					DGUI.Label(8,8.5f, 24,6, "IT'S A DRAW", DGUI.HAlign.LEFT);
					break;
				case Team.Red:
					DGUI.Label(8,8.5f, 24,6, "<color=" + redColorString  + ">INFECTEDS</color> WIN", DGUI.HAlign.LEFT);
					break;
				case Team.Blue:
				
					DGUI.Label(8,8.5f, 24,6, "<color=" + blueColorString + ">SOLDIERS</color> WIN", DGUI.HAlign.LEFT);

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
	/// Soldiers are Blue and Infected are Red. Each column is rebuilt every GUI call, highest kills
	/// first.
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
					// A player with equal or more kills goes before the listed player, so among
					// ties the later-inserted player is shown first.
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
		DGUI.Label(3,2, 12,2, "SOLDIERS", DGUI.HAlign.LEFT);
		DGUI.Label(19,2, 2,2, blueScore.ToString(), DGUI.HAlign.CENTER);
		
		// PLAYER NAME TITLE
		GUI.color = Color.white;
		DGUI.Label(3,3.5f, 12,2, "PLAYER NAME", DGUI.HAlign.LEFT);
		DGUI.Label(17,3.5f, 2,2, "K", DGUI.HAlign.CENTER);
		DGUI.Label(19,3.5f, 2,2, "D", DGUI.HAlign.CENTER);
		
		
		
		// RED TEAM TITLE
		GUI.color = redColor;
		DGUI.Label(21,2, 12,2, "INFECTED", DGUI.HAlign.LEFT);
		DGUI.Label(37,2, 2,2, redScore.ToString(), DGUI.HAlign.CENTER);
		
		// PLAYER NAME TITLE
		GUI.color = Color.white;
		DGUI.Label(21,3.5f, 12,2, "PLAYER NAME", DGUI.HAlign.LEFT);
		DGUI.Label(35,3.5f, 2,2, "K", DGUI.HAlign.CENTER);
		DGUI.Label(37,3.5f, 2,2, "D", DGUI.HAlign.CENTER);
		
		// SCROLLABLE VIEW SET
		
		//MATH.MAX CONSIDERING ALL LISTS NOT ONLY BLUE TEAM LIST
		scoreboardScrollHeight = Mathf.Max(blueOrderedPlayerList.Count, redOrderedPlayerList.Count) * 1.5f * DGUI.GridHeight;
		scoreboardScroll = GUI.BeginScrollView(new Rect(0, 5*DGUI.GridHeight, DGUI.GridWidth*40, DGUI.GridHeight * 10), scoreboardScroll, new Rect(0, 5*DGUI.GridHeight, DGUI.GridWidth*39, scoreboardScrollHeight), GUIStyle.none, GUIStyle.none);
		
		// LOOP BLUE TEAM LIST
		for(int i=0; i<blueOrderedPlayerList.Count; i++)
		{
			// orange color for this player name
			
			// pop up panel
			if(blueOrderedPlayerList[i].ID == PhotonNetwork.player.ID)
			{
				GUI.color = orangeColor;
				// Highlights the local player; the colour is set back to white after each row.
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
		
		GUI.EndScrollView();			
	}
	#endregion GUI
	
}
