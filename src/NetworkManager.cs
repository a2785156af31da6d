/*
 * Routes the level's Photon RPC traffic through one shared PhotonView: static helpers send a call
 * to the level master, to other players, to everyone or to one player, and the RPC handlers pass
 * received calls on to LevelManager, PlayerManager, SurvivalManager, GameLogManager and the
 * barrier managers. The level master id lives in LevelManager.instance.master and is separate from
 * Photon's own master client. When that master leaves during a wave, each client runs
 * SwitchMasterClient. The client that PlayerManager picks announces itself with IamNewMaster, and
 * every client then runs SetNewMaster. Awake must run before any Call helper is used.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class NetworkManager : Photon.MonoBehaviour {
	/// <summary>
	/// Set in Awake to the most recently woken instance; OnEnable, OnDisable and OnDestroy reach
	/// the event through it.
	/// </summary>
	public static NetworkManager me;
	[HideInInspector]
	public BarrierManager[] barrierManagers;
	/// <summary>
	/// Static, so every Call helper sends through the PhotonView of whichever instance woke last.
	/// </summary>
	static PhotonView communicator;
	public delegate void MasterClientSwitchedDelegate(int oldMaster, int newMaster);
	public event MasterClientSwitchedDelegate MasterClientSwitched;
	float startTime;

	// Use this for initialization
	void Awake () {
		me = this;
		communicator = GetComponent<PhotonView>();
	}
	void Start () {
		// barrierManagers is filled only in Survival mode, so SyncBarrierHealth depends on this
		// branch having run.
		if (PlayerPrefs.GetInt("GameMode") == (int)(GameMode.Survival)) {
			barrierManagers = GameObject.Find ("Barriers").GetComponentsInChildren<BarrierManager> ();
		}
		startTime = Time.time;
	}
	public static void CallRPCMaster(string method, params object[] parameters){
		// A master id of 0 means no level master is set, and the call is then dropped without
		// sending.
		if (LevelManager.instance.master != 0) {
			NetworkManager.communicator.RPC(method, PhotonPlayer.Find(LevelManager.instance.master), parameters);
		}
	}
	
	public static void CallRPCOthers(string method,params object[] parameters){
		NetworkManager.communicator.RPC(method, PhotonTargets.Others, parameters);
	}
	
	public static void CallRPCAll(string method,params object[] parameters){
		NetworkManager.communicator.RPC(method, PhotonTargets.All, parameters);
	}
	
	public static void CallRPCPlayer(string method, PhotonPlayer player, params object[] parameters){
		NetworkManager.communicator.RPC(method, player,parameters);
	}
	
	[RPC]		//This can also be executed by other players(non Master), BAD!
	public void ScoreUpdate(float scoreAdd, int killAdd){
		LevelManager.instance.ScoreUpdate (scoreAdd, killAdd);
        // Only kills made in Survival mode count toward the zombie tally.
        if (killAdd > 0 && LevelManager.instance.gameMode == GameMode.Survival) {
            SurvivalManager.me.IncrementKilledZombies();
        }
	}
	
	[RPC]
	public void IncreaseHealth(){
		LevelManager.instance.fpsPlayer.HealPlayer(20f, 40 );
	}
	
	[RPC]
	public void ReceiveGameLog(string text){
		GameLogManager.me.AddText (text);
	}
	
	[RPC]
	public void EndGame(byte team,int player){
		LevelManager.instance.EndGame (team,player);
	}
	
	[RPC]
	public void StartGame(){
		LevelManager.instance.StartGame ();
	}

	[RPC]
	public void IamNewMaster(int newMasterId){
		SetNewMaster(newMasterId);
	}

	[RPC]
	public void TransferMaster(){
		SwitchMasterClient();
	}



	#region Sync RPCs

    [RPC]
    public void SyncTime(int playerId) {
        LevelManager.instance.SyncTime(playerId);
    }
	
	[RPC]
	public void SyncRoomProperty(int key, int value){
		// The key arrives as an int and is cast back to RoomParams; Photon picks the overload by
		// the value's type.
		LevelManager.instance.SetRoomProperty((RoomParams)key, value);
	}

	[RPC]
	public void SyncRoomProperty(int key, float value){
		LevelManager.instance.SetRoomProperty((RoomParams)key, value);
	}

	[RPC]
	public void SyncAllRoomProperties(Hashtable data, float realtime){
		// A full room snapshot is applied only while waiting for players, and any that arrive
		// later are ignored.
		if (LevelManager.instance.levelState == LevelState.WaitingForPlayers) {
			LevelManager.instance.UpdateAllRoomProperties (data, realtime);
		}
	}


	[RPC]
	public void SyncPlayerProperty(int playerID, int key, int value){
		PlayerManager.me.SetPlayerProperty (playerID, (PlayerParams)key, value);
	}

	[RPC]
	public void SyncPlayerProperty(int playerID, int key, float value){
		PlayerManager.me.SetPlayerProperty (playerID, (PlayerParams)key, value);
	}

	[RPC]
	public void SyncPlayerProperty(int playerID, int key, bool value){
		PlayerManager.me.SetPlayerProperty (playerID, (PlayerParams)key, value);
	}

	[RPC]
	public void SyncPlayerProperty(int playerID, int key, string value){
		PlayerManager.me.SetPlayerProperty (playerID, (PlayerParams)key, value);
	}

	
	[RPC]
	public void SyncBarrierHealth(int barrierId, float health){
		// This only works in Survival mode, where Start has filled barrierManagers.
		BarrierManager.GetBarrierById(barrierManagers, barrierId).SetBarrierHealth(health, true);
	}

	[RPC]
	public void SyncPlayerProperties(Hashtable data){
		PlayerManager.me.RestorePlayerProperties (data);
	}

	#endregion Sync RPCs


	public void SendGameLog(string text){
		CallRPCAll ("ReceiveGameLog", text);
	}
	
	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer){
		PlayerManager.RemovePlayer(otherPlayer.ID);

		//Check whether The LEVEL MASTER CLIENT Got Disconnected while a wave is being played, need to switch master here.
		if (LevelManager.instance.master == otherPlayer.ID
		    && LevelManager.instance.levelState == LevelState.PlayingWave) {
				// Every remaining client runs this, and SwitchMasterClient lets only the chosen
				// one take over.
				SwitchMasterClient();
		}

		//Change Roomm properties Open
		if(LevelManager.instance.levelState != LevelState.End){
			// Reopens the room to newcomers after a leave unless the game has already ended.
			LevelManager.instance.OpenRoom();
		}
	}

	/// <summary>
	/// The master id is updated before the event fires, so handlers already see the new id; player
	/// and room properties are then re-sent so the new master receives the synced state.
	/// </summary>
	void SetNewMaster(int newMasterId){
		//Save OldMasterId
		int oldMasterId = LevelManager.instance.master;

		//set new masterId
		LevelManager.instance.master = newMasterId;
		
		//Call event after all the Masters been switched
		MasterClientSwitched (oldMasterId, newMasterId);

		//Send All synced level data to master looper
		PlayerManager.me.SyncPlayerProperties();
		LevelManager.instance.SyncAllRoomProperties ();
	}

	public void SwitchMasterClient(){
		// Each client tests its own id, so only the selected client broadcasts, while the others
		// wait for its IamNewMaster call.
		if (PlayerManager.AmINewMaster (PhotonNetwork.player.ID)) {
			//Tell others about new master
			CallRPCOthers("IamNewMaster", PhotonNetwork.player.ID);

			//Set New master locally
			SetNewMaster(PhotonNetwork.player.ID);
		}
	}


	public void OnMasterSwitched(int oldMaster, int newMaster){
		// Switches to the same id change nothing, and the log line is shown only while the new
		// master is still in the room.
		if(oldMaster == newMaster){
			return;
		}

		PhotonPlayer newMasterPlayer = PhotonPlayer.Find(newMaster);
		if (newMasterPlayer != null) {
            GameLogManager.me.AddText((newMaster == PhotonNetwork.player.ID) ? "You are new Master Player" : "Master switched to faster one, " + newMasterPlayer.name);
		}
	}

	void OnEnable(){
		if (me != null) {
			// OnEnable runs after Awake on the same object, so me is normally set here, and the
			// handler is attached to me's event.
			me.MasterClientSwitched += new MasterClientSwitchedDelegate(OnMasterSwitched);
		}
	}

	void OnDisable(){
		if (me != null) {
			me.MasterClientSwitched -= new MasterClientSwitchedDelegate(OnMasterSwitched);
		}
	}

	void OnDestroy(){
		if (me != null) {
			me.MasterClientSwitched -= new MasterClientSwitchedDelegate(OnMasterSwitched);
		}
		
		// Destroying the manager also removes the local player from PlayerManager.
		PlayerManager.RemovePlayer (PhotonNetwork.player.ID);
	}
}
