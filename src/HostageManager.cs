/*
 * Runs the hostage in hostage-rescue mode and deactivates itself in any other mode. During a wave,
 * trigger hits ask every client through an RPC to attach the hostage to an opposing-team player.
 * Only the master client sends the drop and capture RPCs, and every client applies them to the
 * shared carrier state. The owning client steers the NavMeshAgent toward the carrier every two
 * seconds, switches following on or off by squared distance, and blends a hostageState animator
 * value between 0, 0.5 and 1. Other clients receive position, rotation and blend values through
 * Photon serialization and smooth them locally.
 */
using UnityEngine;

public class HostageManager : MonoBehaviour, IGUI 
{
	public	static	HostageManager	me;

	public	bool	isCarriable = false;

	public	Team	hostageTeam;

	public	float	returnTime = 0.0f;

	public	GUISkin	skin;

	[HideInInspector]
	public	NetworkSWAT		carryingPlayer;
	/// <summary>
	/// Looked up only when the local player is the carrier, so UpdateTargetLocation can follow that
	/// body instead of the carriage node.
	/// </summary>
	private	FPSPlayer		carryingFPS;
	private	float			playerLocationCheckTimer;

	public	NavMeshAgent	agent;
	public	Animator		animator;

	private	Vector3			correctPlayerPos = Vector3.zero;
	private	Quaternion		correctPlayerRot = Quaternion.identity;

	private	Vector3			homePosition;

	private	PhotonView		myPhotonView;
	
	private	Transform		t;

	/// <summary>
	/// Blend endpoints and progress for hostageState: 0 before any pickup and after a drop, 0.5
	/// when stopped, 1 while following.
	/// </summary>
	private	float			fromAgentState;
	private	float			currentAgentState;
	private	float			targetAgentState;
	private	float			agentLerpTimer;

	/// <summary>
	/// Copies of the owner's blend values, interpolated with their own timer on non-owning clients.
	/// </summary>
	private	float			networkFromAgentState;
	private	float			networkCurrentAgentState;
	private	float			networkTargetAgentState;
	private	float			networkAgentLerpTimer;

	/// <summary>
	/// A squared distance, so the 6 and 400 thresholds in Update mean about 2.45 and 20 units;
	/// float.MaxValue means there is no target.
	/// </summary>
	private	float			remainingDistance;

	void	Awake()
	{
		me = this;

		remainingDistance = float.MaxValue;

		t = transform;

		// Outside hostage-rescue mode the object is disabled, but it still registers with
		// GUIDrawer below.
		if (PlayerPrefs.GetInt("GameMode") != (int)GameMode.HostageRescue)
		{
			gameObject.SetActive(false);
		}
		else
		{
			myPhotonView = PhotonView.Get(this);

			homePosition = this.transform.position;

			agent.enabled = true;

			agent.Stop();

			animator.SetFloat("hostageState", 0.0f);
			fromAgentState 		= 0.0f;
			targetAgentState 	= 0.0f;
			currentAgentState	= 0.0f;
		}

		GUIDrawer.Register(this);
	}

	void	OnDestroy()
	{
		GUIDrawer.Unregister(this);
	}

	void	Start()
	{
		MapManager.instance.hostage = gameObject;
	}

	void	OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// The read order must match the write order exactly: position, rotation, then the three
		// blend values.
		if (stream.isWriting)
		{
			// We own this player: send the others our data
			stream.SendNext(t.position);
			stream.SendNext(t.rotation);
			stream.SendNext(fromAgentState);
			stream.SendNext(currentAgentState);
			stream.SendNext(targetAgentState);
		}
		else
		{
			// Network player, receive data
			correctPlayerPos = (Vector3)stream.ReceiveNext();
			correctPlayerRot = (Quaternion)stream.ReceiveNext();
			networkFromAgentState = (float)stream.ReceiveNext();
			networkCurrentAgentState = (float)stream.ReceiveNext();
			networkTargetAgentState = (float)stream.ReceiveNext();
		}
	}
	
	void	Update()
	{
		if (myPhotonView.isMine)
		{
			// Following stops within about 2.45 units, resumes between about 2.45 and 20 units,
			// and stops again beyond 20 units; each switch fires only from the matching current
			// state.
			if (remainingDistance <= 6.0f && Mathf.Approximately(currentAgentState, 1.0f)) ToggleAgent(false);
			else if (remainingDistance >= 6.0f && remainingDistance < 400.0f && Mathf.Approximately(currentAgentState, 0.5f)) ToggleAgent(true);
			else if (remainingDistance >= 400.0f && Mathf.Approximately(currentAgentState, 1.0f)) ToggleAgent(false);

			// The timer grows by four per second, so a full blend takes a quarter second; once the
			// value is within 0.1 of the target it snaps to it.
			agentLerpTimer += Time.deltaTime * 4.0f;

			if (Mathf.Abs(currentAgentState - targetAgentState) < 0.1f)
			{
				currentAgentState = targetAgentState;
			}
			else
			{
				currentAgentState = Mathf.Lerp(fromAgentState, targetAgentState, agentLerpTimer);
			}
			animator.SetFloat("hostageState", currentAgentState);
		}
		else
		{
			t.position = Vector3.Lerp(t.position, correctPlayerPos, Time.deltaTime * 5.0f);
			t.rotation = Quaternion.Slerp(t.rotation, correctPlayerRot, Time.deltaTime * 5.0f);

			networkAgentLerpTimer += Time.deltaTime * 4.0f;

			if (Mathf.Abs(networkCurrentAgentState - networkTargetAgentState) < 0.1f)
			{
				networkCurrentAgentState = networkTargetAgentState;
			}
			else
			{
				networkCurrentAgentState = Mathf.Lerp(networkFromAgentState, networkTargetAgentState, networkAgentLerpTimer);
			}
			animator.SetFloat("hostageState", networkCurrentAgentState);
		}
	}

	void	LateUpdate()
	{
		// Runs on every client, but only the master client's DropHostage actually sends the drop
		// RPC.
		HandleHostageDrop();

		UpdateTargetLocation();
	}

	void	OnTriggerEnter(Collider collider)
	{
		// Counts only while a wave is playing; a pickup needs a layer 11 or 27 collider with a
		// NetworkSWAT above it, and a capture needs a layer 29 collider.
		if (LevelManager.instance.levelState == LevelState.PlayingWave  && (collider.gameObject.layer == 11 || collider.gameObject.layer == 27))
		{
			NetworkSWAT player = collider.GetComponentInParent<NetworkSWAT>();
			if (CanBePickedUpBy(player))
			{
				PickupHostage(player);
			}
		}

		if (LevelManager.instance.levelState == LevelState.PlayingWave && collider.gameObject.layer == 29)
		{
			CaptureHostage();
		}
	}

	void	PickupHostage(NetworkSWAT player)
	{
		// Sends the view ID, and each receiver resolves it again and rechecks CanBePickedUpBy.
		myPhotonView.RPC("OnPickup", 
						 PhotonTargets.AllBufferedViaServer, 
						 player.photonView.viewID
						 );
	}

	void	HandleHostageDrop()
	{
		if (carryingPlayer == null)
		{
			return;
		}

		if (carryingPlayer.health <= 0.0f)
		{
			DropHostage();
		}
	}

	public	void	DropHostage()
	{
		if (PhotonNetwork.isMasterClient) // only server decides if the hostageholder really dies (to prevent sudden drop)
		{
			// Buffered, so players who join later replay the drop as well.
			myPhotonView.RPC("OnDrop", 
							 PhotonTargets.AllBuffered, 
							 transform.position
							 );
		}
	}

	void	CaptureHostage()
	{
		if (PhotonNetwork.isMasterClient)
		{
			// The 350 score is added before the RPC because it reads carryingPlayer, which
			// OnCapture clears.
			LevelManager.instance.AddScore(carryingPlayer.photonView.owner.ID, 350.0f, false);

			myPhotonView.RPC("OnCapture", 
							 PhotonTargets.AllBuffered
							 );

			// The point goes to the team opposite hostageTeam, which is the carrier's side.
			HostageRescueManager.me.Score(GetOtherTeam(hostageTeam));
		}
	}

	public	void	OnDGUI()
	{
		GUI.skin = skin;

		// Do not print this warning to the enemy
		if (LevelManager.instance != null		&& 
			hostageTeam == Team.Red 			&& 
			PlayerManager.GetTeam(PhotonNetwork.player.ID) == Team.Red &&
			carryingPlayer != null				&&
			PlayerManager.GetPlayer(carryingPlayer.photonView.ownerId).team == Team.Blue &&
			LevelManager.instance.playerState == PlayerState.Alive	&&
			LevelManager.instance.isPaused == false
			)
		{
			// Reached only for Red-team viewers while a Blue player carries the Red hostage and
			// the viewer is alive and unpaused.
			GUI.skin.label.fontSize  = DGUI.FontSize3XLarge;
			GUI.skin.label.alignment	= TextAnchor.LowerCenter;
			GUI.color = Color.red;
			DGUI.Label(0.0f, 16.0f, 40.0f, 4.0f, "Warning! Enemy team picked up the hostage!", DGUI.HAlign.LEFT);
		}
	}

	#region Private (Pickup/Drop/Capture)
	
	[RPC]
	void	OnPickup(int viewId)
	{
		// An unknown view ID leaves the hostage untouched.
		PhotonView photonView = PhotonView.Find(viewId);

		if (photonView != null)
		{
			NetworkSWAT player = photonView.transform.root.GetComponent<NetworkSWAT>();

			if (CanBePickedUpBy(player))
			{
				OnPickup(player);
				ToggleAgent(true);

				if (PlayerManager.GetPlayer(player.photonView.ownerId).team != hostageTeam)
				GameLogManager.me.AddText(TeamManager.GetPlayerNameWithColor(player.photonView.owner.name, PlayerManager.GetPlayer(player.photonView.ownerId).team) + " picked up the hostage");
			}
		}
	}

	[RPC]
	void	OnDrop(Vector3 position)
	{
		// Reads carryingPlayer before it is cleared, so this line must stay first.
		GameLogManager.me.AddText(TeamManager.GetPlayerNameWithColor(carryingPlayer.photonView.owner.name, PlayerManager.GetPlayer(carryingPlayer.photonView.ownerId).team) + " dropped the hostage");

		carryingPlayer	= null;
		transform.position = position;
		agent.SetDestination(transform.position);
		transform.rotation	= Quaternion.identity;
		agent.Stop();

		targetAgentState = 0.0f;
		fromAgentState = 0.5f;
	}

	[RPC]
	void	OnCapture()
	{
		GameLogManager.me.AddText(TeamManager.GetPlayerNameWithColor(carryingPlayer.photonView.owner.name, PlayerManager.GetPlayer(carryingPlayer.photonView.ownerId).team) + " captured the hostage");

		carryingPlayer = null;
		// Returns the hostage to the spot recorded in Awake and stops it following.
		transform.position	= homePosition;

		ToggleAgent(false);
	}

	#endregion

	#region Private
	
	/// <summary>
	/// Refuses if the hostage is not carriable, is already carried, or the player has under 1
	/// health or belongs to hostageTeam.
	/// </summary>
	bool	CanBePickedUpBy(NetworkSWAT player)
	{
		if (isCarriable == false)
		{
			return false;
		}

		if (carryingPlayer != null)
		{
			return false;
		}

		if (player.health < 1.0f)
		{
			return false;
		}

		return !(PlayerManager.GetPlayer(player.photonView.ownerId).team == hostageTeam);
	}

	void	OnPickup(NetworkSWAT player)
	{
		if (PlayerManager.GetPlayer(player.photonView.ownerId).team != hostageTeam)
		{
			carryingPlayer = player;

			if (carryingPlayer.photonView.ownerId == PhotonNetwork.player.ID) // if player pickups the hostage
			{
				carryingFPS = player.GetComponentInChildren<FPSPlayer>();
			}
		}
	}

	static Team	GetOtherTeam(Team team)
	{
		if (team == Team.Blue)
			return Team.Red;

		return Team.Blue;
	}

	void	UpdateTargetLocation()
	{
		// To save performance this is not updated each frame
		
		playerLocationCheckTimer += Time.deltaTime;
		
		// The timer builds up across frames, so at 60 fps about 120 frames pass between path
		// updates.
		if (playerLocationCheckTimer >= 2.0f)
		{
			playerLocationCheckTimer = 0.0f;

			// With an invalid path or no carrier, remainingDistance becomes MaxValue, which makes
			// Update stop a following hostage.
			if (agent.pathStatus != NavMeshPathStatus.PathInvalid &&
				carryingPlayer 	 != null)
			{
				if (carryingPlayer.photonView.ownerId == PhotonNetwork.player.ID && carryingFPS != null)
				{
					agent.SetDestination(carryingFPS.transform.position);
					remainingDistance = (carryingFPS.transform.position - transform.position).sqrMagnitude;
				}
				else
				{
					agent.SetDestination(carryingPlayer.flagCarriageNode.position);
					remainingDistance = (carryingPlayer.flagCarriageNode.position - transform.position).sqrMagnitude;
				}
			}
			else
			{
				remainingDistance = float.MaxValue;
			}
		}
	}

	void	ToggleAgent(bool isFollowing)
	{
		if (isFollowing)
		{
			agent.Resume();

			targetAgentState 	= 1.0f;
			// The blend starts from 0 only when the hostage is idle; otherwise it starts from the
			// stopped value 0.5.
			fromAgentState	 	= Mathf.Approximately(currentAgentState, 0.0f) ? 0.0f : 0.5f;
		}
		else
		{
			agent.Stop();

			targetAgentState 	= 0.5f;
			fromAgentState	 	= 1.0f;
		}

		// Restarting the timer makes every toggle a fresh quarter-second blend.
		agentLerpTimer = 0.0f;
	}

	#endregion
}
