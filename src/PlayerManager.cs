/*
 * Keeps a table of properties for each player in the room, keyed by PlayerParams, with typed
 * accessors that return a default when a key is missing. Writing a property through PlayerData
 * stores it locally and, outside single player, also sends it to the other clients by RPC.
 * PlayerManager is a scene singleton reached through the static me field. Its static helpers look
 * players up by ID and return defaults, or do nothing, for unknown IDs. Each frame in a room it
 * drops players whose avatars were destroyed and updates a rolling ping average, which it writes
 * to the local player's entry every 20 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PlayerData
{
	private Transform trans;
	private NetworkSWAT netSwat;
	/// <summary>
	/// Values keyed by PlayerParams. A missing key reads as that property's default, and this whole
	/// table is what gets sent to other clients.
	/// </summary>
	public Hashtable parameters = new Hashtable();

	public PlayerData()
	{
	}
	
	/// <summary>
	/// Unboxes the stored value, or returns defValue when it is absent. A value boxed as another
	/// type throws InvalidCastException, so each key must always be written with the type its
	/// property reads.
	/// </summary>
	public bool IsNull(object value, bool defValue)
	{
		return (value != null) ? (bool)value : defValue;
	}
	
	public int IsNull(object value, int defValue)
	{
		return (value != null) ? (int)value : defValue;
	}
	
	public string IsNull(object value, string defValue)
	{
		return (value != null) ? (string)value : defValue;
	}

	public float IsNull(object value, float defValue)
	{
		return (value != null) ? (float)value : defValue;
	}
	
	private void SetPlayerProperty(PlayerParams key, object value)
	{
		parameters[key] = value;
	}

	private void SyncPlayerProperty(int playerID, PlayerParams key, object value)
	{
		// The value is written locally first, so the getter sees it at once even when no RPC is
		// sent.
		parameters[key] = value; // local
    if(!LevelManager.instance.isSinglePlayer)
		  NetworkManager.CallRPCOthers("SyncPlayerProperty", playerID, (int)key, value);
	}
	
	private object GetPlayerProperty(PlayerParams key)
	{
		object obj = null;
		if(parameters.ContainsKey(key))
			obj = parameters[key];
		
		return obj;
	}
	
	public Transform transform
	{
		get{return trans;}
		set{trans = value;}
	}
	
	public NetworkSWAT networkSWAT
	{
		get{return netSwat;}
		set{netSwat = value;}
	}
	
	public int ID
	{
		get{return IsNull(GetPlayerProperty(PlayerParams.ID), 0);}
		// The RPC carries the ID held before this assignment, which is 0 on a fresh instance.
		set{SyncPlayerProperty(this.ID, PlayerParams.ID, value);}
	}
	
	public string name
	{
		get{return IsNull(GetPlayerProperty(PlayerParams.name), string.Empty);}
		set{SyncPlayerProperty(this.ID, PlayerParams.name, value);}
	}
	
	public Team team
	{
		// The setter stores a boxed int, so the getter unboxes it as int and then narrows it
		// through byte to Team. An unset value reads as Team 0.
		get{return (Team)(byte)IsNull(GetPlayerProperty(PlayerParams.team), 0);}
		set{SyncPlayerProperty(this.ID, PlayerParams.team, (int)value);}
	}
	
	public bool ready
	{
		get{return IsNull(GetPlayerProperty(PlayerParams.ready), false);}
		set{SyncPlayerProperty(this.ID, PlayerParams.ready, value);}
	}
	
	public int outfit
	{
		get{return IsNull(GetPlayerProperty(PlayerParams.outfit), 0);}
		set{SyncPlayerProperty(this.ID, PlayerParams.outfit, value);}
	}
	
	public int flag
	{
		get{return IsNull(GetPlayerProperty(PlayerParams.flag), 0);}
		set{SyncPlayerProperty(this.ID, PlayerParams.flag, value);}
	}
	
	public int kills
	{
		get{return IsNull(GetPlayerProperty(PlayerParams.kills), 0);}
		set{SyncPlayerProperty(this.ID, PlayerParams.kills, value);}
	}
	
	public int deaths
	{
		get{return IsNull(GetPlayerProperty(PlayerParams.deaths), 0);}
		set{SyncPlayerProperty(this.ID, PlayerParams.deaths, value);}
	}
	
	public bool busy
	{
		get{return IsNull(GetPlayerProperty(PlayerParams.busy), false);}
		set{SyncPlayerProperty(this.ID, PlayerParams.busy, value);}
	}

	public bool alive
	{
		// Defaults to true, so an entry whose alive flag was never written counts as alive in
		// ActivePlayersNumber and HasAnyoneInTeam.
		get{return IsNull(GetPlayerProperty(PlayerParams.alive), true);}
		set{SyncPlayerProperty(this.ID, PlayerParams.alive, value);}
	}

	public bool isInvulnerable
	{
		get{return IsNull(GetPlayerProperty(PlayerParams.isInvulneranble), false);}
		set{SyncPlayerProperty(this.ID, PlayerParams.isInvulneranble, value);}
	}

	public float ping
	{
		// Reads as float.MaxValue until a value has been written for this player.
		get{return IsNull(GetPlayerProperty(PlayerParams.ping), float.MaxValue);}
		set{SyncPlayerProperty(this.ID, PlayerParams.ping, value);}
	}
}

public class PlayerManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Every static member dereferences it, so none of them can be used before a
	/// PlayerManager has woken.
	/// </summary>
	public static PlayerManager me;
	public Dictionary<int, PlayerData> playerData = new Dictionary<int, PlayerData>();
	/// <summary>
	/// Rolling window of at most 30 samples, taken about one second apart.
	/// </summary>
	List<int> myPings = new List<int>();
	[HideInInspector]public float averagePing;
	[HideInInspector]public float candidateAveragePing;
	/// <summary>
	/// Frames since the last sample. It starts at 60, so the first sample stays close to the raw
	/// ping.
	/// </summary>
	int fpsCounter = 60;

	float nextSample;
	/// <summary>
	/// Seconds between writes of averagePing to the local player's entry.
	/// </summary>
	float pingSendDelay = 20f;
	float pingSendFrequency;

	void Awake()
	{
		me = this;
		averagePing = PhotonNetwork.GetPing();
	}

	void Start()
	{
		if(LevelManager.instance.connectionManager != null)
			LevelManager.instance.connectionManager.SetStatus(averagePing);
	}
	
	void Update()
	{
		if(!LevelManager.instance.isSinglePlayer && PhotonNetwork.inRoom)
		{
			// The counter is incremented before the sample check, so it is at least 1 when it is
			// divided by.
			fpsCounter++;
			RemoveInactivePlayers();
			
			if(Time.time > nextSample)
			{
				nextSample = Time.time + 1f;
				
				// Integer math scales the ping by 60 over the frames counted since the last
				// sample. A ping of 100 gives 100 at 60 frames, 200 at 30 frames and 50 at 120
				// frames.
				myPings.Add(60 * PhotonNetwork.GetPing()/fpsCounter);
				fpsCounter = 0;
				
				// The oldest sample is dropped when a 31st arrives.
				if(myPings.Count > 30)
				{
					myPings.RemoveAt(0);
				}
				
				float sum = 0;
				for(int i = 0; i < myPings.Count; i++)
				{
					sum = sum + myPings[i];
				}
				
				// The average is truncated to a whole number: samples 100 and 101 give 100.
				averagePing = (int)(sum/myPings.Count);

				LevelManager.instance.connectionManager.SetStatus(averagePing);
			}

			if(Time.time > pingSendFrequency)
			{
				pingSendFrequency = Time.time + pingSendDelay;

				if(HasPlayer(PhotonNetwork.player.ID))
				{
					// This goes through the property setter, so the value is also sent to the
					// other clients.
					GetPlayer(PhotonNetwork.player.ID).ping = averagePing;
				}
			}
		}
	}

	/// <summary>
	/// Keys are gathered first and removed after the loop, because removing from a Dictionary while
	/// enumerating it throws. The list is reused across frames and cleared after each pass.
	/// </summary>
	List<int> removePlayerList = new List<int>();
	void RemoveInactivePlayers()
	{
		// Unity's == reports a destroyed object as null while ReferenceEquals still sees the
		// reference, so only transforms that were destroyed match here.
		foreach(KeyValuePair<int, PlayerData> p in playerData)
		{
			// An entry made before its avatar spawned (no transform yet) keeps its synced data.
			if(p.Value.transform == null && !ReferenceEquals(p.Value.transform, null))
			{
				removePlayerList.Add(p.Key);
			}
		}
		
		if(removePlayerList.Count > 0)
		{
			foreach(int key in removePlayerList)
			{
				RemovePlayer(key);
			}
			
			removePlayerList.Clear();
		}
	}

	public static void AddPlayer(int playerID, Transform playerTransform, NetworkSWAT networkSWAT, string nick)
	{
		if(!me.playerData.ContainsKey(playerID))
		{	
			PlayerData player = new PlayerData();
			// In multiplayer, each of these property setters also sends an RPC.
			player.ID = playerID;
			player.transform = playerTransform;
			player.networkSWAT = networkSWAT;
			player.name = nick;
			
			me.playerData.Add(playerID, player);
		}
		else
		{
			// An existing entry, such as one created by RestorePlayerProperties, keeps its other
			// synced properties. Only its ID, transform, NetworkSWAT and name are replaced.
			PlayerData player = me.playerData[playerID];
			player.ID = playerID;
			player.transform = playerTransform;
			player.networkSWAT = networkSWAT;
			player.name = nick;
		}
	}
	
	public static void RemovePlayer(int playerID)
	{
		if(me.playerData.ContainsKey(playerID))
		{
			me.playerData.Remove(playerID);
		}
	}
	
	/// <summary>
	/// Returns null for an unknown ID, so callers must check the result before using it.
	/// </summary>
	public static PlayerData GetPlayer(int playerID)
	{
		PlayerData playerData = null;
		if(me.playerData.ContainsKey(playerID))
			playerData = me.playerData[playerID];
		
		return playerData;
	}

	private bool HasPlayer(int playerId)
	{
		return playerData.ContainsKey(playerId);
	}
	
	public static int ActivePlayersNumber()
	{
		int active = 0;
		foreach(KeyValuePair<int, PlayerData> p in me.playerData)
		{
			if(p.Value.alive)
				active++;
		}
		return active;
	}

	/// <summary>
	/// Returns false for the current master. Otherwise it returns true only when playerID is the
	/// lowest ID whose busy flag is false, or when every player is busy. For example, with players
	/// 3 (busy), 5 and 7, playerID 5 gets true and 7 gets false.
	/// </summary>
	public static bool AmINewMaster(int playerID)
	{
		if(playerID == LevelManager.instance.master)
			return false;
		
		// Lowest id first, so that every client picks the same player whatever order they registered in.
		foreach(KeyValuePair<int, PlayerData> p in new SortedDictionary<int, PlayerData>(me.playerData))
		{
			if (p.Value.busy == false)
				return p.Key == playerID;
		}
		
		return true;
	}

	public static PlayerData GetMySelf
	{
		get
		{
			// Null until the local player has been added.
			if(me.playerData.ContainsKey(PhotonNetwork.player.ID))
				return me.playerData[PhotonNetwork.player.ID];
			
			return null;
		}
	}
	
	public static int GetKillCount(int playerID)
	{
		if(me.playerData.ContainsKey(playerID))
			return me.playerData[playerID].kills;
		
		return 0;
	}

	public static int GetDeathCount(int playerID)
	{
		if(me.playerData.ContainsKey(playerID))
			return me.playerData[playerID].deaths;
		
		return 0;
	}

	public static bool GetReady(int playerID)
	{
		if(me.playerData.ContainsKey(playerID))
			return me.playerData[playerID].ready;
		
		return false;
	}

	public static Team GetTeam(int playerID)
	{
		if(me.playerData.ContainsKey(playerID))
			return me.playerData[playerID].team;
		
		return Team.None;
	}

	public static int GetOutfit(int playerID)
	{
		if(me.playerData.ContainsKey(playerID))
			return me.playerData[playerID].outfit;
		
		return 0;
	}

	public static int GetFlag(int playerID)
	{
		if(me.playerData.ContainsKey(playerID))
			return me.playerData[playerID].flag;
		
		return 0;
	}

	/// <summary>
	/// Unknown IDs are ignored. A known player is written through the setter, so the value also
	/// reaches the other clients; the Set helpers below work the same way.
	/// </summary>
	public static void SetKillCount(int playerID, int kills)
	{
		if(me.playerData.ContainsKey(playerID))
			me.playerData[playerID].kills = kills;
	}
	
	public static void SetDeathCount(int playerID, int deaths)
	{
		if(me.playerData.ContainsKey(playerID))
			me.playerData[playerID].deaths = deaths ;
	}

	/// <summary>
	/// This only ever sets ready to true.
	/// </summary>
	public static void SetReady(int playerID)
	{
		if(me.playerData.ContainsKey(playerID))
			me.playerData[playerID].ready = true;
	}

	public static void SetTeam(int playerID, Team team)
	{
		if(me.playerData.ContainsKey(playerID))
			me.playerData[playerID].team = team;
	}

	public static void SetOutfit(int playerID, int outfit)
	{
		if(me.playerData.ContainsKey(playerID))
			me.playerData[playerID].outfit = outfit;
	}

	public static void SetFlag(int playerID, int flag)
	{
		if(me.playerData.ContainsKey(playerID))
			me.playerData[playerID].flag = flag;
	}

	public static bool HasAnyoneInTeam(Team team)
	{
		foreach(KeyValuePair<int, PlayerData> p in me.playerData)
		{
			if(p.Value.team == team && p.Value.alive)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Unlike HasAnyoneInTeam, this counts players whose alive flag is false.
	/// </summary>
	public static int PlayerCountInTeam(Team team)
	{
		int count = 0;
		foreach(KeyValuePair<int, PlayerData> p in me.playerData)
		{
			if(p.Value.team == team)
				count++;
		}
		return count;
	}
	
	public static void SetInvulnerabality(int playerID, bool  inVulnerable)
	{
		if(me.playerData.ContainsKey(playerID))
			me.playerData[playerID].isInvulnerable = inVulnerable;
	}
	
	public static bool GetInvulnerabality(int playerID)
	{
		if(me.playerData.ContainsKey(playerID))
			return me.playerData[playerID].isInvulnerable;
		
		return false;
	}

	// ------------------------- PHOTON CALLS --------------------------------
	public void SetPlayerProperty(int playerID, PlayerParams key, object value)
	{
		if(playerData.ContainsKey(playerID))
		{
			playerData[playerID].parameters[key] = value;

			switch(key)
			{
				case PlayerParams.outfit:
					// The value must be a boxed int here, or the cast throws.
					if(GetPlayer(playerID).networkSWAT != null)
						GetPlayer(playerID).networkSWAT.SetOutfit((int)value);
					break;
				case PlayerParams.flag:
					if(GetPlayer(playerID).networkSWAT != null)
						GetPlayer(playerID).networkSWAT.SetFlag((int)value);
					break;
				case PlayerParams.isInvulneranble:
					if(GetPlayer(playerID).networkSWAT != null && (bool)value)
					{
						GetPlayer(playerID).networkSWAT.isInvulnerable = true;
						// Records when invulnerability began on the avatar.
						GetPlayer(playerID).networkSWAT.vulnerabilityStarted = Time.time;
					}
					break;
			}
		}
	}
	
	public void SyncPlayerProperties()
	{
		// Sends one RPC per player, each carrying that player's full table, including its ID.
		foreach(KeyValuePair<int, PlayerData> p in playerData)
		{
			NetworkManager.CallRPCOthers("SyncPlayerProperties", p.Value.parameters);
		}
	}

	public void SyncPlayerProperties(PhotonPlayer player)
	{
		foreach(KeyValuePair<int, PlayerData> p in playerData)
		{
			NetworkManager.CallRPCPlayer("SyncPlayerProperties", player, p.Value.parameters);
		}
	}
	
	public void RestorePlayerProperties(Hashtable props)
	{
		// The table must hold PlayerParams.ID as a boxed int, or this cast throws.
		int playerID = (int)props[PlayerParams.ID];
		
		// Creates an entry with a null transform so the values have somewhere to go.
		// RemoveInactivePlayers keeps such entries, because their transform was never assigned
		// rather than destroyed.
		if(!playerData.ContainsKey(playerID))
			AddPlayer(playerID, null, null, string.Empty);
		
		// Every key must be a PlayerParams, because the foreach casts each one.
		foreach(PlayerParams pp in props.Keys)
		{
			SetPlayerProperty(playerID, pp, props[pp]);
		}
	}
}
