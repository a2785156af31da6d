/*
 * Keeps the round state that the game-mode subclasses and the network share, and reacts to it.
 * Awake publishes the object as instance and reads the mode, the single-player flag and the coins
 * from PlayerPrefs. The master client owns the level state and the phase timer: SetRoomProperty
 * and SetStateEnd apply a change locally and, on the master in multiplayer, forward it with
 * SyncRoomProperty RPCs. A joining client marks itself waiting and calls SyncTime on the master,
 * which answers with the player data, the remaining time and each room value; the wait ends when a
 * LevelState value arrives, and that calls the OnReceiveLevelSyncData hook. LateUpdate spots the
 * local player's death, RevivePlayer brings the player back invulnerable, and each state change
 * calls UpdateButtons to refresh the touch controls.
 */
using UnityEngine;
using ExitGames.Client.Photon;

/// <summary>
/// Base of the game mode managers: phase timer and its sync, start and end of a round, score, teams,
/// death and respawn of the local player, pause, leaving, and the screens the modes share.
/// </summary>
public class LevelManager : Photon.MonoBehaviour, IGUI
{
	/// <summary>
	/// Set by Awake, so the last level manager to wake is the one TeamManager and other static
	/// callers reach.
	/// </summary>
	public static LevelManager instance;

	public GUISkin skin;
	public GameObject rescueZone;
	public ConnectionManager connectionManager;
	public ShopManager shopManager;
	public Transform[] playerSpawnPoints;
	/// <summary>
	/// Must match a registered resource name, since DoMultiplayerActions instantiates it through
	/// PhotonNetwork.
	/// </summary>
	public string playerPrefabName = "Player";
	/// <summary>
	/// Seconds from death until IsPlayerStateTimeOver turns true.
	/// </summary>
	public float respawnTime = 5f;
	/// <summary>
	/// Seconds of invulnerability after RevivePlayer.
	/// </summary>
	public float invulnerableTime = 3f;

	[HideInInspector] public Material[] outfits;
	[HideInInspector] public FPSPlayer fpsPlayer;
	[HideInInspector] public PlayerWeapons playerWeapons;
	[HideInInspector] public WeaponAttributes weaponAttributes;
	[HideInInspector] public GameMode gameMode;
	[HideInInspector] public bool isSinglePlayer;
	[HideInInspector] public bool isPaused;
	[HideInInspector] public bool guiOn = true;
	[HideInInspector] public bool isRepairing;
	/// <summary>
	/// The master's Photon id, set in DoMultiplayerActions; until then it is 0, so IsMasterClient
	/// is false in a networked game unless the local id is 0.
	/// </summary>
	[HideInInspector] public int master;
	/// <summary>
	/// Kept in step with PlayerPrefs "Coins" by ScoreUpdate.
	/// </summary>
	[HideInInspector] public int coins;
	[HideInInspector] public int currentWave;
	[HideInInspector] public LevelState levelState = LevelState.None;
	[HideInInspector] public PlayerState playerState = PlayerState.Alive;
	[HideInInspector] public Team winningTeam;
	[HideInInspector] public PlayerData winningPlayer;
	[HideInInspector] public int winsRed;
	[HideInInspector] public int winsBlue;
	[HideInInspector] public Vector2 scoreboardScroll;
	[HideInInspector] public float scoreboardScrollHeight;

	public Color orangeColor = new Color(1f, 0.6f, 0f);
	public Color blueColor = new Color(0.2f, 0.5f, 1f);
	public Color redColor = new Color(1f, 0.2f, 0.2f);
	/// <summary>
	/// These are the hex forms of redColor and blueColor: 0.2 * 255 = 51 = 0x33 and 0.5 * 255 ≈ 128
	/// = 0x80, giving FF3333 and 3380FF.
	/// </summary>
	public string redColorString = "#FF3333";
	public string blueColorString = "#3380FF";

	/// <summary>
	/// An absolute Time.time value, not a duration; stateRemainingTime derives the countdown from
	/// it.
	/// </summary>
	float stateEndTime;
	float playerStateEndTime;
	/// <summary>
	/// True on a non-master client from its SyncTime request until a LevelState value arrives.
	/// </summary>
	bool isWaitingForSync;
	bool isInRepairArea;

	public float stateRemainingTime
	{
		// Never negative: an end time of 100 read at Time.time 103 gives 0.
		get { return Mathf.Max(0f, stateEndTime - Time.time); }
	}

	protected void Awake()
	{
		instance = this;
		gameMode = (GameMode)PlayerPrefs.GetInt("GameMode");
		isSinglePlayer = PlayerPrefs.GetInt("IsSinglePlayer") == 1;
		coins = PlayerPrefs.GetInt("Coins");
		weaponAttributes = WeaponAttributes.Load();
		GUIDrawer.Register(this);
	}

	void OnDestroy()
	{
		GUIDrawer.Unregister(this);
	}

	// The kit lowers hit points; the level notices the local player's death here.
	void LateUpdate()
	{
		// The state check makes this fire once per death: after the switch to Dead, later frames
		// with low hit points skip it. If PlayerManager has no entry for the local player, only
		// the local state changes.
		if (fpsPlayer != null && fpsPlayer.hitPoints < 1f && (playerState == PlayerState.Alive || playerState == PlayerState.Invulnerable))
		{
			playerState = PlayerState.Dead;
			playerStateEndTime = Time.time + respawnTime;
			PlayerData me = PlayerManager.GetMySelf;
			if (me != null)
			{
				me.alive = false;
				me.deaths = me.deaths + 1;
			}
			UpdateButtons();
		}
	}

	public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
	{
		// Sound counts as on unless IsSoundOn holds something other than 1; a missing key defaults
		// to 1.
		if (clip != null && PlayerPrefs.GetInt("IsSoundOn", 1) == 1)
			AudioSource.PlayClipAtPoint(clip, position, volume);
	}

	#region ACTIONS
	protected void DoStartActions()
	{
		levelState = LevelState.None;
		playerState = PlayerState.Alive;
		isPaused = false;
		guiOn = true;
		// The time scale returns to 1 whatever it was before.
		Time.timeScale = 1f;
		if (shopManager != null)
			shopManager.isShopOn = false;
	}

	// The local player joins the level; the master starts the warm-up, the others ask the master.
	protected void DoMultiplayerActions()
	{
		// The master id is read first, because IsMasterClient below depends on it.
		master = PhotonNetwork.masterClient.ID;
		Transform spawnPoint = GetSpawnPoint();
		GameObject player = PhotonNetwork.Instantiate(playerPrefabName, spawnPoint.position, spawnPoint.rotation, 0);
		fpsPlayer = player.GetComponentInChildren<FPSPlayer>();
		playerWeapons = player.GetComponentInChildren<PlayerWeapons>();

		if (IsMasterClient())
		{
			// The master's own change goes through SetRoomProperty, so it also reaches the others,
			// and the master starts at once without waiting for a sync.
			SetRoomProperty(RoomParams.LevelState, (int)LevelState.WarmUp);
			OnReceiveLevelSyncData();
		}
		else
		{
			isWaitingForSync = true;
			// The local id goes along so that the master's SyncTime can answer this client alone.
			NetworkManager.CallRPCMaster("SyncTime", PhotonNetwork.player.ID);
		}
		UpdateButtons();
	}

	/// <summary>
	/// Only the two states change; the buttons are not refreshed here.
	/// </summary>
	protected void Disconnect()
	{
		levelState = LevelState.End;
		playerState = PlayerState.Disconnect;
	}

	protected virtual void OnReceiveLevelSyncData()
	{
	}

	Transform GetSpawnPoint()
	{
		// Random.Range with ints excludes the maximum, so the index runs from 0 to Length - 1; an
		// empty array gives index 0 and throws.
		return playerSpawnPoints[Random.Range(0, playerSpawnPoints.Length)];
	}
	#endregion ACTIONS

	#region STATE
	/// <summary>
	/// The duration is sent rather than the end time, because Time.time differs between clients;
	/// each receiver adds its own Time.time in the float SetRoomProperty, e.g. 30 seconds on both
	/// sides.
	/// </summary>
	public void SetStateEnd(float seconds)
	{
		stateEndTime = Time.time + seconds;
		if (IsMasterClient() && !isSinglePlayer)
			NetworkManager.CallRPCOthers("SyncRoomProperty", (int)RoomParams.StateRemainingTime, seconds);
	}

	public bool IsStateTimeOver()
	{
		return Time.time >= stateEndTime;
	}

	public bool IsPlayerStateTimeOver()
	{
		// Always false while Alive, whatever the timer says.
		return (playerState == PlayerState.Dead || playerState == PlayerState.Invulnerable) && Time.time >= playerStateEndTime;
	}

	// Takes a value locally; the master also sends it to the others.
	public void SetRoomProperty(RoomParams key, int value)
	{
		switch (key)
		{
		case RoomParams.LevelState:
			levelState = (LevelState)value;
			UpdateButtons();
			break;
		case RoomParams.WinsRed:
			winsRed = value;
			break;
		case RoomParams.WinsBlue:
			winsBlue = value;
			break;
		case RoomParams.CurrentWave:
			currentWave = value;
			break;
		}
		// Only the master forwards, so a client applying a received value does not send it on; any
		// key is forwarded, including ones the switch ignores.
		if (IsMasterClient() && !isSinglePlayer)
			NetworkManager.CallRPCOthers("SyncRoomProperty", (int)key, value);

		// The level state comes last from the master: a joining client can start now.
		if (key == RoomParams.LevelState && isWaitingForSync)
		{
			isWaitingForSync = false;
			OnReceiveLevelSyncData();
		}
	}

	/// <summary>
	/// Sets only the timer and sends nothing; SetStateEnd does the sending for the master.
	/// </summary>
	public void SetRoomProperty(RoomParams key, float value)
	{
		if (key == RoomParams.StateRemainingTime)
			stateEndTime = Time.time + value;
	}

	/// <summary>
	/// Holds the four int values keyed by their RoomParams number; the remaining time travels
	/// beside it as a float.
	/// </summary>
	Hashtable GetRoomProperties()
	{
		Hashtable data = new Hashtable();
		data[(int)RoomParams.WinsRed] = winsRed;
		data[(int)RoomParams.WinsBlue] = winsBlue;
		data[(int)RoomParams.CurrentWave] = currentWave;
		data[(int)RoomParams.LevelState] = (int)levelState;
		return data;
	}

	public void SyncAllRoomProperties()
	{
		NetworkManager.CallRPCOthers("SyncAllRoomProperties", GetRoomProperties(), stateRemainingTime);
	}

	public void UpdateAllRoomProperties(Hashtable data, float realtime)
	{
		// The timer is set before the int values, and a LevelState among them ends a pending sync
		// wait.
		SetRoomProperty(RoomParams.StateRemainingTime, realtime);
		foreach (object key in data.Keys)
			SetRoomProperty((RoomParams)(int)key, (int)data[key]);
	}

	// On the master: a joining player gets the players and the level state, the level state last.
	public void SyncTime(int playerId)
	{
		PhotonPlayer player = PhotonPlayer.Find(playerId);
		// A player who has already left gets nothing.
		if (player == null)
			return;
		// Each value goes to that player alone as its own SyncRoomProperty call, after the player
		// data and the remaining time.
		PlayerManager.me.SyncPlayerProperties(player);
		NetworkManager.CallRPCPlayer("SyncRoomProperty", player, (int)RoomParams.StateRemainingTime, stateRemainingTime);
		Hashtable data = GetRoomProperties();
		foreach (object key in data.Keys)
			NetworkManager.CallRPCPlayer("SyncRoomProperty", player, (int)key, (int)data[key]);
	}

	public void StartGame()
	{
		// Set locally only: unlike SetRoomProperty, nothing is forwarded.
		levelState = LevelState.PlayingWave;
		UpdateButtons();
	}

	public void EndGame(byte team, int player)
	{
		levelState = LevelState.End;
		playerState = PlayerState.End;
		winningTeam = (Team)team;
		winningPlayer = PlayerManager.GetPlayer(player);
		isPaused = false;
		// The shop closes and the pause clears, so the end screen is what UpdateButtons and the
		// GUI see.
		if (shopManager != null)
			shopManager.isShopOn = false;
		UpdateButtons();
	}
	#endregion STATE

	#region SCORE AND TEAMS
	public void AddScore(int playerId, float score, bool isKill = false)
	{
		int kills = isKill ? 1 : 0;
		// The local player or a single-player game updates directly; for anyone else the update
		// goes as an RPC to that player's client, and it is dropped if the player has left.
		if (isSinglePlayer || playerId == PhotonNetwork.player.ID)
		{
			NetworkManager.me.ScoreUpdate(score, kills);
		}
		else
		{
			PhotonPlayer player = PhotonPlayer.Find(playerId);
			if (player != null)
				NetworkManager.CallRPCPlayer("ScoreUpdate", player, score, kills);
		}
	}

	public void ScoreUpdate(float score, int kills)
	{
		// Score is rounded to whole coins, e.g. 10.6 adds 11, and the total is saved at once.
		coins += Mathf.RoundToInt(score);
		PlayerPrefs.SetInt("Coins", coins);
		if (kills > 0)
			PlayerManager.SetKillCount(PhotonNetwork.player.ID, PlayerManager.GetKillCount(PhotonNetwork.player.ID) + kills);
	}

	public bool CanPlayerBuy(float price)
	{
		// Compares the integer coin count with a float price, so 50 coins afford a price of 50 but
		// not 50.5.
		return coins >= price;
	}

	// Random picks the team with fewer players; joining also sets the outfit and flag.
	public void AssignToTeam(Team team, bool isJoining)
	{
		if (team == Team.Random)
		{
			int red = PlayerManager.PlayerCountInTeam(Team.Red);
			int blue = PlayerManager.PlayerCountInTeam(Team.Blue);
			// Red with 2 and blue with 3 gives Red; equal counts pick a team at random.
			team = red < blue ? Team.Red : (blue < red ? Team.Blue : (Random.Range(0, 2) == 0 ? Team.Red : Team.Blue));
		}
		PlayerManager.SetTeam(PhotonNetwork.player.ID, team);
		if (isJoining)
			SetOutfitAndFlag(PhotonNetwork.player.ID);
	}

	// Deathmatch shows the chosen outfit; team modes dress by team (infected apart).
	public void SetOutfitAndFlag(int playerId)
	{
		int outfit = PlayerPrefs.GetInt("SelectedOutfit", 0);
		if (gameMode != GameMode.Deathmatch)
		{
			if (PlayerManager.GetTeam(playerId) == Team.Red)
				outfit = gameMode == GameMode.ZombieInfection ? 11 : 9;
			else
				outfit = 1;
		}
		PlayerManager.SetOutfit(playerId, outfit);
		PlayerManager.SetFlag(playerId, PlayerPrefs.GetInt("Flag"));
	}

	// Infection: with no soldier left the infected win.
	public void CheckTeams()
	{
		if (gameMode == GameMode.ZombieInfection && levelState == LevelState.PlayingWave && !PlayerManager.HasAnyoneInTeam(Team.Blue))
		{
			// The other clients are told first and then the local client ends too; the PlayingWave
			// check keeps this to a single end.
			NetworkManager.CallRPCOthers("EndGame", (byte)Team.Red, -1);
			EndGame((byte)Team.Red, -1);
		}
	}
	#endregion SCORE AND TEAMS

	#region PLAYER
	public void RevivePlayer(bool instant = false)
	{
		fpsPlayer.hitPoints = fpsPlayer.maximumHitPoints;
		Vector3 position = fpsPlayer.transform.position;
		// An instant revive keeps the player where he is; otherwise he is moved to a random spawn
		// point, and others are told to show the body at that position.
		if (!instant)
		{
			position = GetSpawnPoint().position;
			fpsPlayer.transform.position = position;
		}
		PlayerManager.GetMySelf.alive = true;
		playerState = PlayerState.Invulnerable;
		playerStateEndTime = Time.time + invulnerableTime;
		PlayerManager.SetInvulnerabality(PhotonNetwork.player.ID, true);
		if (!isSinglePlayer)
			NetworkSWAT.pView.RPC("ToggleBody", PhotonTargets.Others, true, position);
		UpdateButtons();
	}

	public void UseHealthPack()
	{
		int packs = PlayerPrefs.GetInt("HealthPack");
		// A pack is spent only while the player is alive or invulnerable; it heals to full.
		if (packs > 0 && fpsPlayer != null && (playerState == PlayerState.Alive || playerState == PlayerState.Invulnerable))
		{
			PlayerPrefs.SetInt("HealthPack", packs - 1);
			fpsPlayer.HealPlayer(fpsPlayer.maximumHitPoints, fpsPlayer.maximumHitPoints);
			UpdateButtons();
		}
	}

	public void ToggleGame()
	{
		isPaused = !isPaused;
		UpdateButtons();
	}

	public void GoBackToMenu()
	{
		// Before leaving, the master marks itself busy and asks the others to transfer the master
		// role.
		if (!isSinglePlayer && IsMasterClient() && PlayerManager.GetMySelf != null)
		{
			PlayerManager.GetMySelf.busy = true;
			NetworkManager.CallRPCOthers("TransferMaster");
		}
		// The time scale is reset before the menu scene loads.
		Time.timeScale = 1f;
		PhotonNetwork.LeaveRoom();
		Application.LoadLevel(Strings.MenuLevel);
	}

	public void OpenRoom()
	{
		if (PhotonNetwork.room != null)
			PhotonNetwork.room.open = true;
	}

	public bool IsMasterClient()
	{
		// Single player always counts as master, so master-only paths run locally.
		return isSinglePlayer || master == PhotonNetwork.player.ID;
	}
	#endregion PLAYER

	#region BUTTONS AND BARRIERS
	// Shows the touch buttons that fit the moment.
	public void UpdateButtons()
	{
		// A paused game, an ended round or a dead player hides the play buttons; an open shop
		// hides the fire buttons but still shows the shop button.
		bool isAlive = !isPaused && levelState != LevelState.End && (playerState == PlayerState.Alive || playerState == PlayerState.Invulnerable);
		bool isPlaying = isAlive && (shopManager == null || !shopManager.isShopOn);
		EasyButton.SetActive("PrimaryFireButton", isPlaying);
		EasyButton.SetActive("SecondaryFireButton", isPlaying);
		EasyButton.SetActive("ReloadButton", isPlaying);
		EasyButton.SetActive("SwitchWeaponsButton", isPlaying);
		EasyButton.SetActive("HealthPackButton", isPlaying && PlayerPrefs.GetInt("HealthPack") > 0);
		EasyButton.SetActive("RepairButton", isPlaying && isInRepairArea);
		EasyButton.SetActive("ShopButton", isAlive);
		EasyButton.SetActive("PauseButton", levelState != LevelState.End);
		EasyButton.SetActive("SkipButton", gameMode == GameMode.Survival && levelState == LevelState.BetweenWaves);
	}

	public void ToggleSwitchRepair(bool isOn)
	{
		isInRepairArea = isOn;
		UpdateButtons();
	}

	public void SyncBarrierHealth(int barrierId, float health)
	{
		// Only sends the value on; nothing changes locally here.
		if (!isSinglePlayer)
			NetworkManager.CallRPCOthers("SyncBarrierHealth", barrierId, health);
	}
	#endregion BUTTONS AND BARRIERS

	#region GUI
	public virtual void OnDGUI()
	{
	}

	protected void OnGUIGettingInfo()
	{
		GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		DGUI.Label(20, 9, 40, 2, "GETTING INFO...", DGUI.HAlign.CENTER);
	}

	protected void OnGUIDisconnect()
	{
		GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		DGUI.Label(20, 7, 40, 2, "DISCONNECTED", DGUI.HAlign.CENTER);
		GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
		if (DGUI.Button(20, 11, 8, 2, "MAIN MENU", DGUI.HAlign.CENTER))
			GoBackToMenu();
	}

	protected void OnGUIMultiplayerDeath()
	{
		GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		DGUI.Label(20, 7, 40, 2, "YOU ARE DEAD", DGUI.HAlign.CENTER);
		// Rounds up, so 4.2 seconds left shows 5.
		DGUI.Label(20, 9.5f, 40, 2, "RESPAWN IN " + Mathf.CeilToInt(Mathf.Max(0f, playerStateEndTime - Time.time)), DGUI.HAlign.CENTER);
	}

	protected void OnGUIPlayingWithoutShop(float remainingTime)
	{
		int seconds = Mathf.CeilToInt(remainingTime);
		GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		// Rounds up and then formats, e.g. 124.3 gives 125 seconds, shown as "2:05".
		DGUI.Label(20, 0.5f, 10, 2, (seconds / 60) + ":" + (seconds % 60).ToString("00"), DGUI.HAlign.CENTER);
		if (levelState == LevelState.WarmUp)
			DGUI.Label(20, 2.5f, 20, 2, "WARM UP", DGUI.HAlign.CENTER);
	}

	// A touch drag scrolls the scoreboard while it shows.
	protected void UpdateScoreboardScroll()
	{
		if ((isPaused || levelState == LevelState.End) && Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Moved)
		{
			// The offset stays between 0 and the scoreboard height minus ten grid rows, and never
			// goes below 0 when the board is shorter than that.
			scoreboardScroll.y = Mathf.Clamp(scoreboardScroll.y + Input.touches[0].deltaPosition.y, 0f, Mathf.Max(0f, scoreboardScrollHeight - DGUI.GridHeight * 10));
		}
	}
	#endregion GUI
}
