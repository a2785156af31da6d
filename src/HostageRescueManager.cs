/*
 * Runs a two-team hostage round on top of LevelManager. After level sync data arrives, every
 * client turns on the rescue zone and collects the hostage spawn points from the scene. The master
 * alone starts the warm-up timer and spawns one networked hostage at a random point. Update on the
 * master moves the game from warm-up to play, and when play time runs out it ends the game with a
 * Red win. The first call to Score ends the game for the scoring team. The GUI follows the same
 * state rules as other modes, with a two-column scoreboard sorted by kills within each team.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon;

public class HostageRescueManager : LevelManager, IGUI
{
	/// <summary>
	/// Set in Awake so other code can reach the current instance through HostageRescueManager.me;
	/// the last instance to run Awake wins.
	/// </summary>
	public static HostageRescueManager me;
	Transform spawnPointsContainer;
	Transform spawnPoint;
	GameObject hostage;
	/// <summary>
	/// Filled from the children of the "Hostage Spawn Points" scene object each time
	/// DoHostageRescueActions runs.
	/// </summary>
	List<Transform> spawnPoints = new List<Transform>();
	/// <summary>
	/// Both team lists are cleared and refilled on every scoreboard draw, sorted by kills from most
	/// to fewest.
	/// </summary>
	List<PlayerData> blueOrderedPlayerList = new List<PlayerData> ();
	List<PlayerData> redOrderedPlayerList = new List<PlayerData> ();
	/// <summary>
	/// Stays true until OK is pressed on the end screen, which then hides the winner banner.
	/// </summary>
	bool isWinnerOn = true;

	public HostageRescueManager(){ }

	void Awake(){
		base.Awake ();
		me = this;
	}

	void Start(){
		DoStartActions ();

		// A room and a live connection are both needed for the multiplayer setup; otherwise
		// Disconnect is called instead.
		if (PhotonNetwork.room != null && PhotonNetwork.connected) {
			DoMultiplayerActions ();
		} else {
			Disconnect ();
		}
	}

	protected override void OnReceiveLevelSyncData(){
		DoHostageRescueActions ();
	}

	void DoHostageRescueActions(){
		rescueZone.SetActive (true);
		spawnPointsContainer = GameObject.Find ("Hostage Spawn Points").transform;
		// Every child transform of the container becomes a candidate spawn point, in hierarchy
		// order.
		for(int i=0;i<spawnPointsContainer.childCount;i++){
			spawnPoint = spawnPointsContainer.GetChild(i);
			spawnPoints.Add (spawnPoint.transform);
		}
		
		// Only the master starts the warm-up timer and creates the hostage, so only one hostage is
		// spawned in the room.
		if (IsMasterClient ()) {
			SetStateEnd (15);
			// The int overload of Random.Range leaves out the upper bound, so with 4 spawn points
			// the index is 0 to 3.
			var spawnIndex = Random.Range(0, spawnPoints.Count);
			// PhotonNetwork.Instantiate looks up the "Hostage" resource and creates it on all
			// clients in group 0.
			hostage = PhotonNetwork.Instantiate ("Hostage", spawnPoints [spawnIndex].position, spawnPoints [spawnIndex].rotation, 0);
		}

		// Passes this manager's rescue zone to MapManager.
		MapManager.instance.rescueZone = rescueZone;
		PlayerManager.GetPlayer (PhotonNetwork.player.ID).alive = true;
		AssignToTeam (Team.Random, true);
	}


	void Update(){
		// Level state only advances on the master, which sends each transition to the others by
		// RPC and applies it to itself with the matching direct call.
		if (levelState != LevelState.None && IsMasterClient () && IsStateTimeOver ()) {
			if (levelState == LevelState.PlayingWave) {
				// When play time runs out, the game ends with Red (the kidnappers) as the winner
				// and -1 in the player slot.
				NetworkManager.CallRPCOthers ("EndGame", new object[]{(byte)Team.Red, -1});
				LevelManager.instance.EndGame ((byte)Team.Red, -1);
			}
			if (levelState == LevelState.WarmUp) {
				// Play time is 10*60 = 600, in the same units as the 15 given for warm-up.
				SetStateEnd (10*60);
				NetworkManager.CallRPCOthers ("StartGame");
				LevelManager.instance.StartGame ();
			}
		}

		// Player timers run on every client: when a Dead timer expires the player is revived, and
		// when an Invulnerable timer expires the player becomes Alive and invulnerability is
		// cleared.
		if (IsPlayerStateTimeOver ()) {
			switch (playerState) {
			case PlayerState.Dead:
				RevivePlayer ();
				break;
			case PlayerState.Invulnerable:
				playerState = PlayerState.Alive;
				PlayerManager.SetInvulnerabality (PhotonNetwork.player.ID, false);
				UpdateButtons ();
				break;
			}
		}

		// Escape toggles pause at any time except after the game has ended or while disconnected.
		if (levelState != LevelState.End && playerState != PlayerState.Disconnect && Input.GetKeyDown(KeyCode.Escape))
			ToggleGame();

		UpdateScoreboardScroll();
	}

	/// <summary>
	/// Adds one win to the given team's counter; any other team value leaves score at 0 and ends
	/// nothing.
	/// </summary>
	public void Score(Team team){
		int score = 0;
		switch (team) {
		case Team.Red:
			score = ++winsRed;
			break;
		case Team.Blue:
			score = ++winsBlue;
			break;
		}
		// After an increment the count is always at least 1, so the first Red or Blue score ends
		// the game for everyone.
		if (score >= 1) {
			NetworkManager.CallRPCOthers ("EndGame", new object[]{(byte)team, -1});
			LevelManager.instance.EndGame ((byte)team, -1);
		}
	}
		
	public override void OnDGUI(){
		GUI.skin = skin;
		// Checks are made in priority order: no level state shows the loading screen, disconnect
		// beats pause, and the per-state screens are drawn only while guiOn is set.
		if (levelState == LevelState.None) {
			OnGUIGettingInfo ();
		} else {
			if (playerState == PlayerState.Disconnect) {
				OnGUIDisconnect ();
			} else if (isPaused) {
				OnGUIPause ();
			} else if (guiOn) {
				switch (playerState) {
				case PlayerState.Alive:
				case PlayerState.Invulnerable:
					OnGUIPlaying ();
					break;
				case PlayerState.Spectating:
					OnGUISpectating ();
					break;
				case PlayerState.Dead:
					OnGUIMultiplayerDeath ();
					break;
				case PlayerState.End:
					OnGUIEnd ();
					break;
				}
			}
		}
	}
		
	void OnGUIPlaying(){
		switch (levelState) {
		case LevelState.WarmUp:
		case LevelState.PlayingWave:
			OnGUIPlayingWithoutShop(stateRemainingTime);
			break;
		}
	}

	void OnGUIPause(){
		OnGUIScoreBoard ();

		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
		if (DGUI.Button (10, 15, 9, 2, "RESUME")) {
			ToggleGame ();
		}
		if (DGUI.Button (21, 15, 9, 2, "LEAVE GAME")) {
			GoBackToMenu ();
		}
	}

	void OnGUISpectating(){
	}
		
	void OnGUIEnd(){
		OnGUIScoreBoard ();

		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;

		if (isWinnerOn) {
			DGUI.Box (8, 7, 24, 6, string.Empty);

			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			// Team.None shows a draw; each team's name is colored with rich-text color tags built
			// from the color strings.
			switch (winningTeam) {
			case Team.None:
				DGUI.Label (8, 8.5f, 24, 6, "IT'S A DRAW");
				break;
			case Team.Red:
				DGUI.Label (8, 8.5f, 24, 6, "<color=" + redColorString + ">KIDNAPPERS</color> WIN");
				break;
			case Team.Blue:
				DGUI.Label (8, 8.5f, 24, 6, "<color=" + blueColorString + ">RESCUE TEAM</color> WINS");
				break;
			}

			if (DGUI.Button (18, 10.5f, 4, 2, "OK")) {
				isWinnerOn = false;
			}
		}

		// Buttons
		if (DGUI.Button (16, 15, 8, 2, "MAIN MENU")) {
			GoBackToMenu();
		}
	}

	void OnGUIScoreBoard(){
		DGUI.Box (1, 1, 38, 17, string.Empty);

		GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;

		blueOrderedPlayerList.Clear ();
		foreach (KeyValuePair<int, PlayerData> kvpData in PlayerManager.me.playerData) {
			if (kvpData.Value.team == Team.Blue) {
				// Insertion sort within the team: the player goes in front of the first teammate
				// with equal or fewer kills, or at the end. Adding 2 kills to [6, 2] gives [6,
				// 2(new), 2].
				int index = -1;
				for (int i = 0; i < blueOrderedPlayerList.Count; i++) {
					if (kvpData.Value.kills >= blueOrderedPlayerList [i].kills) {
						index = i;
						break;
					}
				}
				if (index >= 0) {
					blueOrderedPlayerList.Insert (index, kvpData.Value);
				} else {
					blueOrderedPlayerList.Add (kvpData.Value);
				}
			}
		}

		redOrderedPlayerList.Clear ();
		// The same sort as for blue, run over the red team in a second pass through the player
		// data.
		foreach (KeyValuePair<int, PlayerData> kvpData in PlayerManager.me.playerData) {
			if (kvpData.Value.team == Team.Red) {
				int index = -1;
				for (int i = 0; i < redOrderedPlayerList.Count; i++) {
					if (kvpData.Value.kills >= redOrderedPlayerList [i].kills) {
						index = i;
						break;
					}
				}
				if (index >= 0) {
					redOrderedPlayerList.Insert (index, kvpData.Value);
				} else {
					redOrderedPlayerList.Add (kvpData.Value);
				}
			}
		}
			
		// Names
		GUI.color = blueColor;
		DGUI.Label (3, 2, 12, 2, "RESCUE TEAM");
		DGUI.Label (19, 2, 2, 2, winsBlue.ToString(), DGUI.HAlign.CENTER);
		GUI.color = Color.white;
		DGUI.Label (3, 3.5f, 12, 2, "PLAYER NAME");
		DGUI.Label (17, 3.5f, 2, 2, "K", DGUI.HAlign.CENTER);
		DGUI.Label (19, 3.5f, 2, 2, "D", DGUI.HAlign.CENTER);
		GUI.color = redColor;
		DGUI.Label (21, 2, 12, 2, "KIDNAPPERS");
		DGUI.Label (37, 2, 2, 2, winsRed.ToString(), DGUI.HAlign.CENTER);
		GUI.color = Color.white;
		DGUI.Label (21, 3.5f, 12, 2, "PLAYER NAME");
		DGUI.Label (35, 3.5f, 2, 2, "K", DGUI.HAlign.CENTER);
		DGUI.Label (37, 3.5f, 2, 2, "D", DGUI.HAlign.CENTER);

		// The longer team sets the scroll height; with 3 blue and 5 red players it is 5 * 1.5 =
		// 7.5 grid units.
		scoreboardScrollHeight = Mathf.Max(blueOrderedPlayerList.Count, redOrderedPlayerList.Count) * 1.5f * DGUI.GridHeight;
		scoreboardScroll = GUI.BeginScrollView(new Rect(DGUI.GridWidth*0, DGUI.GridHeight*5, DGUI.GridWidth*40, DGUI.GridHeight*10), scoreboardScroll, new Rect(DGUI.GridWidth*0, DGUI.GridHeight*5, DGUI.GridWidth*39, scoreboardScrollHeight), GUIStyle.none, GUIStyle.none);

		// Blue rows start at 3.5 + 1.5 = 5, the top of the scroll view, and step down 1.5 each;
		// the local player's row gets an orange highlight.
		for(int i=0;i<blueOrderedPlayerList.Count;i++){
			if (blueOrderedPlayerList [i].ID == PhotonNetwork.player.ID) {
				GUI.color = orangeColor;
				DGUI.Box (3, 3.5f + (i+1) * 1.5f, 17, 2, string.Empty, skin.customStyles [1]);
			}
			DGUI.Label (3, 3.5f + (i+1) * 1.5f, 16, 2, blueOrderedPlayerList[i].name);
			DGUI.Label (17, 3.5f + (i+1) * 1.5f, 2, 2, blueOrderedPlayerList[i].kills.ToString(), DGUI.HAlign.CENTER);
			DGUI.Label (19, 3.5f + (i+1) * 1.5f, 2, 2, blueOrderedPlayerList[i].deaths.ToString(), DGUI.HAlign.CENTER);
			// Resets the tint so the highlight does not carry over to later rows.
			GUI.color = Color.white;
		}
		// Red rows use the same spacing in the right-hand column, starting at x 21.
		for(int i=0;i<redOrderedPlayerList.Count;i++){
			if (redOrderedPlayerList [i].ID == PhotonNetwork.player.ID) {
				GUI.color = orangeColor;
				DGUI.Box (21, 3.5f + (i+1) * 1.5f, 17, 2, string.Empty, skin.customStyles [1]);
			}
			DGUI.Label (21, 3.5f + (i+1) * 1.5f, 16, 2, redOrderedPlayerList[i].name);
			DGUI.Label (35, 3.5f + (i+1) * 1.5f, 2, 2, redOrderedPlayerList[i].kills.ToString(), DGUI.HAlign.CENTER);
			DGUI.Label (37, 3.5f + (i+1) * 1.5f, 2, 2, redOrderedPlayerList[i].deaths.ToString(), DGUI.HAlign.CENTER);
			GUI.color = Color.white;
		}
		GUI.EndScrollView ();
	}
}
