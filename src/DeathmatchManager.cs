/*
 * Runs a free-for-all round on top of LevelManager. Once level sync data arrives, the master
 * client starts a warm-up timer. When that timer runs out, Update on the master moves the game
 * from WarmUp to PlayingWave. When the playing timer runs out, it picks the player with the most
 * kills, gives them 400 score and ends the game on every client by RPC plus a local call. Each
 * client also runs its own respawn and invulnerability timers and draws the GUI for the current
 * level and player state, with a kill-sorted scoreboard on the pause and end screens.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon;

public class DeathmatchManager : LevelManager, IGUI
{
	PlayerData winner;
	/// <summary>
	/// Cleared and refilled on every scoreboard draw, ordered from most kills to fewest.
	/// </summary>
	List<PlayerData> orderedPlayerList = new List<PlayerData> ();
	/// <summary>
	/// Stays true until OK is pressed on the end screen; after that only the scoreboard and MAIN
	/// MENU are drawn.
	/// </summary>
	bool isWinnerOn = true;

	public DeathmatchManager(){ }

	void Awake(){
		base.Awake ();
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
		DoDeathmatchActions ();
	}

	void DoDeathmatchActions(){
		// Only the master sets the level timer; the 15 here is the warm-up length that Update
		// later checks through IsStateTimeOver.
		if (IsMasterClient ())
			SetStateEnd (15);

		PlayerManager.GetPlayer (PhotonNetwork.player.ID).alive = true;
		SetOutfitAndFlag (PhotonNetwork.player.ID);
	}
		
	void Update(){
		// Level state only advances on the master, which sends each transition to the others by
		// RPC and applies it to itself with the matching direct call.
		if (levelState != LevelState.None && IsMasterClient () && IsStateTimeOver ()) {
			if (levelState == LevelState.PlayingWave) {
				foreach (KeyValuePair<int, PlayerData> kvpData in PlayerManager.me.playerData) {
					// Because the test is strictly greater, a tie keeps the player found first;
					// with kills 4, 7, 7 the first 7 wins.
					if (winner == null || kvpData.Value.kills > winner.kills) {
						winner = kvpData.Value;
					}
				}
				LevelManager.instance.AddScore (winner.ID, 400);
				NetworkManager.CallRPCOthers ("EndGame", new object[]{(byte)Team.None, winner.ID});
				LevelManager.instance.EndGame ((byte)Team.None, winner.ID);
			}
			if (levelState == LevelState.WarmUp) {
				// The timer is reset to 8*60 = 480 before StartGame, so the next expiry on the
				// master ends the game from the PlayingWave branch.
				SetStateEnd (8*60);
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

		if (levelState != LevelState.End && playerState != PlayerState.Disconnect && Input.GetKeyDown(KeyCode.Escape))
			ToggleGame();
		
		UpdateScoreboardScroll();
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
			DGUI.Label (8, 8.5f, 24, 6, winningPlayer.name + " WINS");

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
		DGUI.Box (6, 1, 28, 17, string.Empty);

		GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;

		orderedPlayerList.Clear ();
		foreach (KeyValuePair<int, PlayerData> kvpData in PlayerManager.me.playerData) {
			int index = -1;
			for (int i = 0; i < orderedPlayerList.Count; i++) {
				// Insertion sort: the player goes in front of the first entry with equal or fewer
				// kills, or at the end. Adding 3 kills to [5, 3] gives [5, 3(new), 3].
				if (kvpData.Value.kills >= orderedPlayerList [i].kills) {
					index = i;
					break;
				}
			}
			if (index >= 0) {
				orderedPlayerList.Insert (index, kvpData.Value);
			} else {
				orderedPlayerList.Add (kvpData.Value);
			}
		}

		// Names
		DGUI.Label(8, 2, 16, 2, "PLAYER NAME");
		DGUI.Label(28, 2, 2, 2, "K", DGUI.HAlign.CENTER);
		DGUI.Label(31, 2, 2, 2, "D", DGUI.HAlign.CENTER);

		// Each row is 1.5 grid units high, so 8 players give 12 units of content in the 10-unit
		// viewport, which makes the list scroll.
		scoreboardScrollHeight = orderedPlayerList.Count * 1.5f * DGUI.GridHeight;
		scoreboardScroll = GUI.BeginScrollView(new Rect(DGUI.GridWidth*0, DGUI.GridHeight*3.5f, DGUI.GridWidth*40, DGUI.GridHeight*10), scoreboardScroll, new Rect(DGUI.GridWidth*0, DGUI.GridHeight*3.5f, DGUI.GridWidth*39, scoreboardScrollHeight), GUIStyle.none, GUIStyle.none);

		for(int i=0;i<orderedPlayerList.Count;i++){
			// The local player's row gets a highlighted box in orangeColor behind the text.
			if (orderedPlayerList [i].ID == PhotonNetwork.player.ID) {
				GUI.color = orangeColor;
				DGUI.Box (8, 2 + (i + 1) * 1.5f, 24, 2, string.Empty, skin.customStyles [1]);
			}
			// Rows start at 2 + 1.5 = 3.5, the top of the scroll view, and step down 1.5 each
			// (3.5, 5, 6.5 and so on).
			DGUI.Label (8, 2 + (i + 1) * 1.5f, 16, 2, orderedPlayerList [i].name);
			DGUI.Label (28, 2 + (i + 1) * 1.5f, 2, 2, orderedPlayerList[i].kills.ToString(), DGUI.HAlign.CENTER);
			DGUI.Label (31, 2 + (i + 1) * 1.5f, 2, 2, orderedPlayerList[i].deaths.ToString(), DGUI.HAlign.CENTER);
			// Resets the tint so the highlight does not carry over to later rows.
			GUI.color = Color.white;
		}
		GUI.EndScrollView ();
	}
}
