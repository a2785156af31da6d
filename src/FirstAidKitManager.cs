/*
 * A pickup that heals the player who touches it and vanishes after 15 seconds. In single player it
 * heals locally. In a networked game only the master client counts the lifetime and grants the
 * pickup; other clients ask the master by RPC.
 */
using UnityEngine;

public class FirstAidKitManager : MonoBehaviour
{
		float disappearTimer = 0.0f;

		bool collected = false;
		
		PhotonView photonView;

		private void Awake ()
		{
				if (LevelManager.instance.isSinglePlayer) {
						Destroy (GetComponent<PhotonView> ());
				} else {
						photonView = GetComponent<PhotonView> ();
				}
		}

		void Update ()
		{
				// Only the authority advances the timer, so the kit is removed once for everyone.
				if (LevelManager.instance.isSinglePlayer || (!LevelManager.instance.isSinglePlayer && LevelManager.instance.IsMasterClient ())) {
						disappearTimer += Time.deltaTime;
						if (disappearTimer > 15.0f) {
								if (LevelManager.instance.isSinglePlayer) {
										Destroy (gameObject);
								} else {
										PhotonNetwork.Destroy (gameObject);
								}
						}
				}
		}
		
		void OnTriggerEnter (Collider c)
		{
				if (c.transform.CompareTag ("Player") || c.transform.CompareTag ("PlayerContainer")) {
						if (LevelManager.instance.isSinglePlayer) {
								LevelManager.instance.fpsPlayer.HealPlayer (20f, 40f);
								Destroy (gameObject);
						} else {
								if (!LevelManager.instance.IsMasterClient ()) {
										// This local flag stops repeated trigger entries from
										// sending more requests.
										if (!collected) {
												collected = true;
												photonView.RPC ("CollectFirstAidKit", PhotonPlayer.Find (LevelManager.instance.master), PhotonNetwork.player.ID);
										}
								} else {
										CollectFirstAidKit (PhotonNetwork.player.ID);
								}
						}
				}
		}

		[RPC]
		void CollectFirstAidKit (int whoCollected)
		{
				if (!collected) {
						collected = true;
						NetworkManager.CallRPCPlayer ("IncreaseHealth", PhotonPlayer.Find (whoCollected));
						PhotonNetwork.Destroy (gameObject);
				}
		}
		
		private void OnEnable ()
		{
				NetworkManager.me.MasterClientSwitched += OnMasterSwitched;
		}

		private void OnDisable ()
		{
				NetworkManager.me.MasterClientSwitched -= OnMasterSwitched;
		}

		private void OnDestroy ()
		{
				NetworkManager.me.MasterClientSwitched -= OnMasterSwitched;
		}

		/// <summary>
		/// The new master spawns a replacement at the same spot, which starts a fresh 15-second
		/// timer, and removes this one.
		/// </summary>
		public void OnMasterSwitched (int oldMaster, int newMaster)
		{
				if (PhotonNetwork.player.ID == newMaster) {
						PhotonNetwork.Instantiate ("FirstAidKit", transform.position, Quaternion.identity, 0);
						photonView.TransferOwnership (newMaster);
						PhotonNetwork.Destroy (gameObject);
				}
		}
}
