/*
 * Drives one capture-the-flag flag per team. Each client detects touches locally, but state
 * changes travel as buffered RPCs. Pickups go to all clients, which each re-check CanBePickedUpBy;
 * drops, returns and captures are decided only by the master client. LateUpdate runs the drop,
 * follow, capture and return-timer checks in that order every frame. A carried flag brought within
 * 2 units of the other team's flag counts as a capture, and a dropped flag goes home on its own
 * after returnTime seconds.
 */
using UnityEngine;

public class FlagManager : MonoBehaviour, IGUI
{
		/// <summary>
		/// Set in Awake by team, so each team needs one flag in the scene; the static getters below
		/// read these.
		/// </summary>
		public static FlagManager RedFlag;
		public static FlagManager BlueFlag;

		public bool isCarriable = false;
		public Team flagTeam;

		public float returnTime;
		public GUISkin skin;

		public GameObject BigFlag;
		public GameObject SmallFlag;

		[HideInInspector]
		public NetworkSWAT carryingPlayer = null;
		private FPSPlayer carryingFPS;

		/// <summary>
		/// -1 marks the timer as stopped; OnDrop starts it at returnTime.
		/// </summary>
		private float returnTimer = -1f;

		private Vector3 homePosition;
		private Quaternion homeRotation;

		private PhotonView myPhotonView;

		private void Awake ()
		{
				if (flagTeam == Team.Blue) {
						BlueFlag = this;
				} else {
						RedFlag = this;
				}
					
				myPhotonView = PhotonView.Get (this);

				homePosition = transform.position;
				homeRotation = transform.rotation;

				SetTeamColor (flagTeam);

				// Outside capture-the-flag mode the flag disables itself.
				if (PlayerPrefs.GetInt ("GameMode") != (int)GameMode.CaptureTheFlag) {
						gameObject.SetActive (false);
				}

				GUIDrawer.Register(this);
		}

		void OnDestroy ()
		{
				GUIDrawer.Unregister(this);
		}

		private void LateUpdate ()
		{
				// Drop runs before follow, so a carrier with no health is cleared before the flag
				// would move to them.
				HandleFlagDrop ();
				UpdatePosition ();
				HandleFlagCapture ();
				UpdateReturnTimer ();
		}

		private void UpdateReturnTimer ()
		{
				if (returnTimer == -1f) {
						return;
				}
				returnTimer -= Time.deltaTime;
				if (returnTimer <= 0f) {
						returnTimer = -1f;
						ReturnFlag ();
				}
		}

		private void OnTriggerEnter (Collider collider)
		{
				if (LevelManager.instance == null || collider == null || collider.gameObject == null ||
				    LevelManager.instance.levelState != LevelState.PlayingWave)
						return;

				if (collider.gameObject.layer == 11 ||
				    collider.gameObject.layer == 27) {

						NetworkSWAT player = collider.GetComponentInParent<NetworkSWAT> ();
						if (CanBePickedUpBy (player)) {
								PickupObject (player);
						}
				}
		}

		private void PickupObject (NetworkSWAT player)
		{
				// Buffered via the server so every client, including ones that join later, applies
				// pickups in the same order.
				myPhotonView.RPC ("OnPickup", PhotonTargets.AllBufferedViaServer, player.photonView.viewID, (int)flagTeam);
		}
		
		private void UpdatePosition ()
		{
				if (carryingPlayer == null) {
						return;
				}

				// The carrier's own client moves the flag with its first-person player. Everyone
				// else sees it at the carrier's carriage node, turned 180 degrees.
				if (carryingPlayer.photonView.ownerId == PhotonNetwork.player.ID && carryingFPS != null) {
						transform.position = carryingFPS.transform.position;
				} else {
						transform.position = carryingPlayer.flagCarriageNode.position;
						transform.rotation = carryingPlayer.flagCarriageNode.rotation * Quaternion.Euler (0f, 180f, 0f);
				}
		}

		private void HandleFlagDrop ()
		{
				if (carryingPlayer == null) {
						return;
				}

				if (carryingPlayer.health <= 0f) {
						DropFlag ();
				}
		}

		private void HandleFlagCapture ()
		{
				if (carryingPlayer == null) {
						return;
				}

				FlagManager otherFlag = GetOtherFlag (flagTeam);
				// Measured against the other flag wherever it currently is, so a capture needs
				// this flag carried to the other team's flag.
				if (Vector3.Distance (transform.position, otherFlag.transform.position) < 2f) {
						CaptureFlag ();
				}
		}

		private void SetTeamColor (Team team)
		{
		}

		private bool IsHome ()
		{
				return transform.position == homePosition;
		}

		public void DropFlag ()
		{
				if (PhotonNetwork.isMasterClient) {
						myPhotonView.RPC ("OnDrop", PhotonTargets.AllBuffered, transform.position, (int)flagTeam);
				}
		}

		private void ReturnFlag ()
		{
				if (PhotonNetwork.isMasterClient) {
						// A teammate returning a dropped flag is first set as carrier by OnPickup,
						// so they earn 50 points.
						if (carryingPlayer != null)
								LevelManager.instance.AddScore (carryingPlayer.photonView.owner.ID, 50f);
						myPhotonView.RPC ("OnReturn", PhotonTargets.AllBuffered);
				}
		}

		private void CaptureFlag ()
		{
				if (PhotonNetwork.isMasterClient) {
						// The capturer earns 200 points, and the team opposite this flag's team
						// scores.
						LevelManager.instance.AddScore (carryingPlayer.photonView.owner.ID, 200f);
						myPhotonView.RPC ("OnCapture", PhotonTargets.AllBuffered, (int)flagTeam);
						CaptureTheFlagManager.me.Score (GetOtherTeam (flagTeam));
				}
		}
		
		public void OnDGUI ()
		{
				GUI.skin = skin;
				// The warning shows only to this flag's team, while an opposing player carries it
				// and the local player is alive and not paused.
				if (LevelManager.instance != null & PlayerManager.GetTeam (PhotonNetwork.player.ID) == flagTeam) {
						if (carryingPlayer != null) {
								if ((PlayerManager.GetPlayer (carryingPlayer.photonView.ownerId).team == Team.Blue &&
							    		PlayerManager.GetTeam (PhotonNetwork.player.ID) == Team.Red) ||
						    			(PlayerManager.GetPlayer (carryingPlayer.photonView.ownerId).team == Team.Red &&
							    		PlayerManager.GetTeam (PhotonNetwork.player.ID) == Team.Blue)) {
										if (LevelManager.instance.playerState == PlayerState.Alive && !LevelManager.instance.isPaused) {
												GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
												GUI.skin.label.alignment = TextAnchor.UpperCenter;
												GUI.color = Color.red;
												DGUI.Label (0, 2, 40, 4, "Warning! Enemy team has your flag!", DGUI.HAlign.LEFT);
										}
								}
						}
				}

				if (carryingPlayer != null && carryingPlayer.photonView.ownerId == PhotonNetwork.player.ID) {
						GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
						GUI.skin.label.alignment = TextAnchor.UpperCenter;
						GUI.color = Color.red;
						DGUI.Label (0, 2, 40, 4, "Take the flag next to yours!", DGUI.HAlign.LEFT);
				}
		}

		[RPC]
		void OnPickup (int viewId, int f)
		{
				// The team value in the message must match this flag, or the RPC is ignored.
				if (f == (byte)flagTeam) {
						PhotonView view = PhotonView.Find (viewId);
						if (view != null) {
								NetworkSWAT player = view.transform.root.GetComponent<NetworkSWAT> ();
								Team playerTeam = PlayerManager.GetPlayer (player.photonView.ownerId).team;
								if (CanBePickedUpBy (player)) {
										OnPickup (player);
										returnTimer = -1f;

										BigFlag.SetActive (false);
										// The carrier's own client keeps the small model hidden;
										// other clients see it on the carrier.
										SmallFlag.SetActive (player.photonView.ownerId != PhotonNetwork.player.ID);

										if (playerTeam == flagTeam) {
												GameLogManager.me.AddText (TeamManager.GetPlayerNameWithColor (player.photonView.owner.name, playerTeam) + " returned the " + TeamManager.GetTeamNameWithColor (flagTeam) + " flag");
										} else {
												GameLogManager.me.AddText (TeamManager.GetPlayerNameWithColor (player.photonView.owner.name, playerTeam) + " picked up the " + TeamManager.GetTeamNameWithColor (flagTeam) + " flag");
										}
								}
						}
				}
		}

		[RPC]
		void OnDrop (Vector3 position, int f)
		{
				if (f == (byte)flagTeam) {
						GameLogManager.me.AddText (TeamManager.GetPlayerNameWithColor (carryingPlayer.photonView.owner.name, PlayerManager.GetPlayer (carryingPlayer.photonView.ownerId).team) +
										" dropped the " + TeamManager.GetTeamNameWithColor (flagTeam) + " flag");
						carryingPlayer = null;
						RaycastHit hit;
						// The drop point is projected straight down up to 1025 units so the flag
						// rests on ground. Without a hit the raw position is used.
						if (Physics.Raycast (position, Vector3.down, out hit, 1025f)) {
								transform.position = hit.point;
						} else {
								transform.position = position;
						}
						returnTimer = returnTime;

						BigFlag.SetActive (true);
						SmallFlag.SetActive (false);

						transform.rotation = homeRotation;
				}
		}
		
		[RPC]
		void OnCapture (int f)
		{
				if (f == (byte)flagTeam) {
						GameLogManager.me.AddText (TeamManager.GetPlayerNameWithColor (carryingPlayer.photonView.owner.name, PlayerManager.GetPlayer (carryingPlayer.photonView.ownerId).team) +
										" captured the " + TeamManager.GetTeamNameWithColor (flagTeam) + " flag");
						carryingPlayer = null;

						BigFlag.SetActive (true);
						SmallFlag.SetActive (false);

						transform.position = homePosition;
						transform.rotation = homeRotation;
				}
		}

		[RPC]
		void OnReturn ()
		{
				carryingPlayer = null;
	
				transform.position = homePosition;

				BigFlag.SetActive (true);
				SmallFlag.SetActive (false);

				transform.rotation = homeRotation;
		}

		/// <summary>
		/// At home, only players of the other team may take the flag. Away from home, any player
		/// with at least 1 health may take it unless someone already carries it.
		/// </summary>
		private bool CanBePickedUpBy (NetworkSWAT player)
		{
				if (!isCarriable) {
						return false;
				}
				
				if (IsHome ()) {
						return !(PlayerManager.GetPlayer (player.photonView.ownerId).team == flagTeam);
				} else {
						if (carryingPlayer != null) {
								return false;
						}
						
						if (player.health < 1f) {
								return false;
						}
						
						return true;
				}
		}
		
		/// <summary>
		/// A teammate touching the flag away from home sends it back through ReturnFlag, which acts
		/// only on the master. An enemy becomes the carrier, and the carrier's own client caches
		/// its FPSPlayer for UpdatePosition.
		/// </summary>
		private void OnPickup (NetworkSWAT player)
		{
				if (PlayerManager.GetPlayer (player.photonView.ownerId).team == flagTeam) {
						if (!IsHome ()) {
								carryingPlayer = player;
								ReturnFlag ();
						}
				} else {
						carryingPlayer = player;
						if (carryingPlayer.photonView.ownerId == PhotonNetwork.player.ID) {
								carryingFPS = player.GetComponentInChildren<FPSPlayer> ();
						}
				}
		}

		private static Team GetOtherTeam (Team team)
		{
				if (team == Team.Blue) {
						return Team.Red;
				} else {
						return Team.Blue;
				}
		}
		
		private static FlagManager GetFlag (Team team)
		{
				if (team == Team.Blue) {
						return BlueFlag;
				} else {
						return RedFlag;
				}
		}
		
		private static FlagManager GetOtherFlag (Team team)
		{
				if (team == Team.Blue) {
						return RedFlag;
				} else {
						return BlueFlag;
				}
		}
}
