/*
 * Models a breakable barricade as a stack of pieces whose count follows a 0–100 health value.
 * Damage and repair both go through SetBarrierHealth, which turns health into a target number of
 * standing pieces and drops or restores them one at a time, moving barrierIndex forward or back.
 * Holding the repair button inside the repair area sets isRepairing, and Update then raises health
 * each frame until it reaches 100 or the button is released. Local health changes are reported to
 * LevelManager; values applied with fromNetwork set are not sent back.
 */
using UnityEngine;
using System;
using System.Text;
using System.Xml;

public class BarrierManager : MonoBehaviour
{
		public int barrierId;
		public int belongsToLevel;
		/// <summary>
		/// Index of the most recently dropped piece. -1 means every piece is standing, so the
		/// standing count is barriers.Length - (barrierIndex + 1).
		/// </summary>
		private int barrierIndex = -1;
		public GameObject[] barriers;
		public AudioClip[] dropClips;
		public AudioClip[] hitClips;
		public AudioClip[] restoreClips;
		public AudioClip repairClip;
		/// <summary>
		/// Cleared once the last piece has fallen so RemoveBarrier stops advancing; RestoreBarrier
		/// sets it again.
		/// </summary>
		private bool isBreakable = true;

		private AudioClip targetClipToPlay;
		private float barrierHealth = 100.0f;
		public float Health {
				get { return barrierHealth; }
		}

		private AudioSource barrierAS;

		/// <summary>
		/// Filled in Start from each piece's starting transform so ResetBarrier can put fallen
		/// pieces back.
		/// </summary>
		private Vector3[] barrierPositions;
		private Vector3[] barrierForwards;
		private Quaternion[] barrierRotations;

		private GameObject currentBarrier;
		private Rigidbody currentRigidbody;

		private bool isInRepairArea;
		private bool isInBreakArea;
		private bool isRepairing;

		private float lerpTimer = 0.0f;
		private Vector3 fromPosition;
		private Vector3 toPosition;
		private Quaternion fromRotation;
		private Quaternion toRotation;

		private RepairState repairState = RepairState.Idle;

		private void Start ()
		{
				barrierAS = GetComponent<AudioSource> ();
				barrierPositions = new Vector3[barriers.Length];
				barrierForwards = new Vector3[barriers.Length];
				barrierRotations = new Quaternion[barriers.Length];

				for (int i = 0; i < barriers.Length; i++) {
						barrierPositions [i] = barriers [i].transform.position;
						barrierForwards [i] = -barriers [i].transform.forward * 3;
						barrierRotations [i] = barriers [i].transform.rotation;

						barriers [i].GetComponent<Collider> ().enabled = true;
				}
		}
		
		private void Update ()
		{
				// Repair adds 40 health per second, so an empty barrier fills in 2.5 seconds. A
				// true result means at least one piece came back this frame, which earns 10
				// points.
				if (isRepairing) {
						if (SetBarrierHealth (Mathf.Clamp (barrierHealth + Time.deltaTime * 40.0f, 0.0f, 100.0f))) {
								LevelManager.instance.ScoreUpdate (10.0f, 0);
						}
				}

				// The joystick repair key feeds the same handlers as the on-screen button.
				if (Input.GetKeyDown (KeyCode.JoystickButton0 + Constants.JKeyRepair)) {
						On_ButtonDown ("RepairButton");
				}

				if (Input.GetKeyUp (KeyCode.JoystickButton0 + Constants.JKeyRepair)) {
						On_ButtonUp ("RepairButton");
				}
		}

		/// <summary>
		/// Drops the next piece in array order by handing it to physics with a backward impulse and
		/// a spin.
		/// </summary>
		void RemoveBarrier ()
		{
				if (isBreakable) {
						barrierIndex++;

						currentBarrier = barriers [barrierIndex];
						currentRigidbody = currentBarrier.GetComponent<Rigidbody> ();
						currentRigidbody.isKinematic = false;
						currentRigidbody.useGravity = true;
						currentRigidbody.AddForce (-currentBarrier.transform.forward * 5.0f, ForceMode.Impulse);
						currentRigidbody.AddTorque (transform.right, ForceMode.Impulse);

						PlaySoundFX (BarrierSoundFX.Drop);

						if (barrierIndex == barriers.Length - 1) {
								isBreakable = false;
						}
				}
		}

		/// <summary>
		/// Undoes the latest drop: the piece goes back under kinematic control, its BarrierRepairer
		/// is enabled, and the index steps back.
		/// </summary>
		void RestoreBarrier ()
		{
				if (barrierIndex != -1) {
						currentBarrier = barriers [barrierIndex];
						currentRigidbody = currentBarrier.GetComponent<Rigidbody> ();
						currentRigidbody.isKinematic = true;
						currentRigidbody.useGravity = false;
						currentBarrier.GetComponent<BarrierRepairer> ().enabled = true;

						barrierIndex--;

						PlaySoundFX (BarrierSoundFX.Restore);

						if (barrierIndex > -1) {
								isBreakable = true;
						}
				}
		}

		/// <summary>
		/// Each piece owns 100 / barriers.Length health. Rising health uses floor, so a piece
		/// returns only after its whole share is refilled; falling health uses ceil, so a piece
		/// drops as soon as its share is dented. With 5 pieces (20 each) all standing, going from
		/// 100 to 79 gives ceil(3.95) = 4, so one piece falls. Repairing from 40 to 59 gives
		/// floor(2.95) = 2, so nothing returns until 60. Health above 100 leaves the pieces and
		/// stored value unchanged.
		/// </summary>
		public bool SetBarrierHealth (float health, bool fromNetwork = false)
		{
				bool repairPositive = false;
				if (health <= 100.0f) {
						int currentLength = barriers.Length - (barrierIndex + 1);
						int targetLength = currentLength;
						if (health > barrierHealth) {
								targetLength = Mathf.FloorToInt (health / (100f / barriers.Length));
						} else if (health < barrierHealth) {
								targetLength = Mathf.CeilToInt (health / (100f / barriers.Length));
						}
						if (currentLength != targetLength) {
								for (int i = 0, j = Mathf.Abs (currentLength - targetLength); i < j; i++) {
										// While repairing, drops are suppressed, so during repair
										// the count can only move up.
										if (currentLength > targetLength) {
												if (!isRepairing) {
														RemoveBarrier ();
												}
										} else {
												RestoreBarrier ();
												repairPositive = true;
										}
								}
						}
						barrierHealth = health;
				}

				// Full health ends repair, which also clears LevelManager's repair flag and the
				// player's repair sound.
				if (barrierHealth >= 100.0f && isRepairing) {
						ToggleRepair (false);
				}

				if (!fromNetwork) {
						LevelManager.instance.SyncBarrierHealth (barrierId, health);
				}

				return repairPositive;
		}

		public void ToggleRepairArea (bool isOn)
		{
				isInRepairArea = isOn;
				LevelManager.instance.ToggleSwitchRepair (isInRepairArea);
		}

		public void ToggleBreakArea (bool isOn)
		{
				isInBreakArea = isOn;
		}

		public void ToggleRepair (bool isOn)
		{
				isRepairing = isOn;
				LevelManager.instance.isRepairing = isOn;
				FPSPlayer.me.ToggleRepairSound (isOn);
		}

		/// <summary>
		/// Puts every piece back at its cached pose without reporting the new health to
		/// LevelManager.
		/// </summary>
		public void ResetBarrier ()
		{
				barrierHealth = 100.0f;
				barrierIndex = -1;
				isBreakable = true;
				for (int i = 0; i < barriers.Length; i++) {
						barriers [i].transform.position = barrierPositions [i];
						barriers [i].transform.rotation = barrierRotations [i];
						barriers [i].GetComponent<Rigidbody> ().isKinematic = true;
						barriers [i].GetComponent<Rigidbody> ().useGravity = false;
				}
		}

		/// <summary>
		/// Cancels any repair first so SetBarrierHealth does not skip the drops.
		/// </summary>
		public void DamageBarrier (float damage)
		{
				if (isRepairing) {
						ToggleRepair (false);
				}

				PlaySoundFX (BarrierSoundFX.Hit);

				SetBarrierHealth (Mathf.Clamp (barrierHealth - damage, 0.0f, 100.0f));
		}

		/// <summary>
		/// Picks a random clip from the array for the requested sound, so each array needs at least
		/// one clip.
		/// </summary>
		private void PlaySoundFX (BarrierSoundFX sfx)
		{
				switch (sfx) {
				case BarrierSoundFX.Drop:
						targetClipToPlay = dropClips [UnityEngine.Random.Range (0, dropClips.Length)];
						break;
				case BarrierSoundFX.Hit:
						targetClipToPlay = hitClips [UnityEngine.Random.Range (0, hitClips.Length)];
						break;
				case BarrierSoundFX.Restore:
						targetClipToPlay = restoreClips [UnityEngine.Random.Range (0, restoreClips.Length)];
						break;
				}
				barrierAS.clip = targetClipToPlay;
				barrierAS.Play ();
		}

		private void OnEnable ()
		{
				EasyButton.On_ButtonDown += On_ButtonDown;
				EasyButton.On_ButtonUp += On_ButtonUp;
				EasyTouch.On_TouchUp += On_TouchUp;
		}

		private void OnDisable ()
		{
				EasyButton.On_ButtonDown -= On_ButtonDown;
				EasyButton.On_ButtonUp -= On_ButtonUp;
				EasyTouch.On_TouchUp -= On_TouchUp;
		}

		private void OnDestroy ()
		{
				EasyButton.On_ButtonDown -= On_ButtonDown;
				EasyButton.On_ButtonUp -= On_ButtonUp;
				EasyTouch.On_TouchUp -= On_TouchUp;
		}

		void On_ButtonDown (string buttonName)
		{
				if (buttonName == "RepairButton") {
						// Repair starts only inside the repair area, with at least one piece down
						// and no repair already running.
						if (isInRepairArea && barrierIndex > -1 && !isRepairing) {
								ToggleRepair (true);
						}
				}
		}
		
		void On_ButtonUp (string buttonName)
		{
				if (buttonName == "RepairButton") {
						ToggleRepair (false);
				}
		}

		void On_TouchUp (Gesture g)
		{
		}

		/// <summary>
		/// Produces a payload such as &lt;data&gt;&lt;health&gt;62.5&lt;/health&gt;&lt;/data&gt;,
		/// which DeSerialize reads back.
		/// </summary>
		public string Serialize ()
		{
				StringBuilder sb = new StringBuilder ();
				sb.Append ("<data>");
				sb.Append ("<health>" + barrierHealth + "</health>");
				sb.Append ("</data>");
				return sb.ToString ();
		}

		public void DeSerialize (string data)
		{
				XmlDocument d = new XmlDocument ();
				d.XmlResolver = null;
				d.LoadXml (data);

				// Goes through SetBarrierHealth without fromNetwork, so the loaded value is also
				// reported to LevelManager.
				SetBarrierHealth (float.Parse (d.DocumentElement.SelectSingleNode ("health").InnerText));
		}

		/// <summary>
		/// Expects "x,y,z": three comma-separated numbers.
		/// </summary>
		Vector3 StrToVec3 (string data)
		{
				string[] args = data.Split (',');
				return new Vector3 (float.Parse (args [0]), float.Parse (args [1]), float.Parse (args [2]));
		}

		/// <summary>
		/// Linear search that returns the first manager with the id, or null if none matches.
		/// </summary>
		public static BarrierManager GetBarrierById (BarrierManager[] barriers, int id)
		{
				for (int i = 0; i < barriers.Length; i++) {
						if (barriers [i].barrierId == id) {
								return barriers [i];
						}
				}
				return null;
		}
}
