/*
 * Keeps one player's body in sync over Photon: the owning client drives a first-person rig and
 * streams its pose, input, weapon and health, and every other client rebuilds a third-person SWAT
 * model from that stream. Awake strips whichever rig the client won't use and registers the player
 * with PlayerManager. OnPhotonSerializeView writes on the owner and reads elsewhere, and Update
 * smooths the received values into transform, animator, nameplate and muzzle flash. Damage runs
 * from the hitting client through RPCs to the owner, who applies it and broadcasts KillSelf so
 * other clients spawn a ragdoll or play the death animation.
 */
using UnityEngine;

public class NetworkSWAT : Photon.MonoBehaviour
{
	private Vector3 correctPlayerPos = Vector3.zero;

	private Quaternion correctPlayerRot = Quaternion.identity;

	private Vector2 direction = Vector2.zero;

	private float speed = 1f;

	private float nextFire = 0.1f;

	private Rigidbody rigid;

	private Collider col;

	private FPSPlayer fpsPlayer;

	public AudioSource fireAS;

	public AudioSource reloadAS;

	public Transform playerCamera;

	public PlayerWeapons weapons;

	public Transform leftWeaponPos;

	public Transform rightWeaponPos;

	public Transform weapon;

	public Transform flagCarriageNode;

	public GameObject blood;

	public GameObject deathPrefab;

	public GameObject[] weaponList;

	public AudioClip[] weaponSounds;

	public SkinnedMeshRenderer[] meshRenderers;

	public Material[] outfits;

	public LODGroup lodGroup;

	public float health;

	public bool isInvulnerable;

	public float vulnerabilityStarted;

	private int state;

	public static PhotonView pView = null;

	private Transform t;

	private Transform flash;

	private Transform pName;

	private Material pNameMaterial;

	private InputControl control;

	private Ironsights ironSight;

	private Animator animator;

	private bool reloading;

	private bool isDead;

	private bool reaction;

	private bool fire;

	private bool dying;

	private int prevWeapon = -1;

	private float lastFire;

	private float aim;

	private float aimTo;

	private float lastBlood;

	private float nextBlood;

	private float lastReaction;

	private int currentWeapon;

	private static float nextSlowMotion;

	private Camera vCam;

	private void Awake()
	{
		// Copies outfits into LevelManager before branching, so it happens even in single player,
		// where this component then destroys itself.
		LevelManager.instance.outfits = (Material[])outfits.Clone();
		if (LevelManager.instance.isSinglePlayer)
		{
			t = base.transform.FindChild("FPS").FindChild("Player");
			PlayerManager.AddPlayer(PhotonNetwork.player.ID, t, null, string.Empty);
			Object.DestroyImmediate(base.transform.FindChild("SWAT").gameObject);
			Object.DestroyImmediate(GetComponent<WalkieTalkie>());
			Object.DestroyImmediate(GetComponent<PhotonView>());
			// Single player needs no networking: the FPS player is registered under the local
			// Photon ID, then the SWAT model, voice, PhotonView and this script are removed.
			Object.DestroyImmediate(GetComponent<NetworkSWAT>());
		}
		else
		{
			// Appending the view ID makes each networked player's object name distinct.
			base.gameObject.name = base.gameObject.name + photonView.viewID;
			// Remote copies keep only the animated SWAT model and nameplate; the owner keeps only
			// the FPS rig with input, physics and hit points.
			if (!photonView.isMine)
			{
				Object.DestroyImmediate(base.transform.FindChild("FPS").gameObject);
				Object.DestroyImmediate(GetComponent<TeamManager>());
				t = base.transform.FindChild("SWAT");
				PlayerManager.AddPlayer(photonView.ownerId, t, this, photonView.owner.name);
				pName = t.GetComponentInChildren<TextMesh>().transform;
				pName.GetComponent<TextMesh>().text = photonView.owner.name;
				pNameMaterial = pName.GetComponent<Renderer>().material;
				animator = t.GetComponent<Animator>();
				flash = weapon.FindChild("Flash");
				col = t.GetComponent<Collider>();
				SetOutfit(PlayerManager.GetOutfit(photonView.ownerId));
				SetFlag(PlayerManager.GetFlag(photonView.ownerId));
			}
			else
			{
				pView = photonView;
				Object.DestroyImmediate(base.transform.FindChild("SWAT").gameObject);
				t = base.transform.FindChild("FPS").FindChild("Player");
				PlayerManager.AddPlayer(photonView.ownerId, t, this, photonView.owner.name);
				control = t.GetComponent<InputControl>();
				ironSight = t.GetComponent<Ironsights>();
				fpsPlayer = t.GetComponent<FPSPlayer>();
				PlayerManager.SetReady(PhotonNetwork.player.ID);
				rigid = t.GetComponent<Rigidbody>();
				col = t.GetComponent<Collider>();
			}
			// Seeding the targets with the current pose stops Update from lerping a remote body
			// toward the origin before the first packet arrives.
			correctPlayerPos = t.position;
			correctPlayerRot = t.rotation;
		}
	}

	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// Values are read back in the same order they are written, so any change to one side must
		// change the other.
		if (stream.isWriting)
		{
			// Nothing is written until a weapon behaviour exists.
			if (weapons != null && weapons.CurrentWeaponBehaviorComponent != null)
			{
				// The position sent is 1.2 units below the FPS player transform.
				stream.SendNext(t.position + Vector3.down * 1.2f);
				stream.SendNext(t.rotation);
				stream.SendNext(playerCamera.forward.y);
				state = 0;
				if (control.moveY != 0f || control.moveX != 0f)
				{
					state = 1;
				}
				stream.SendNext(state);
				stream.SendNext(control.moveX);
				stream.SendNext(control.moveY);
				stream.SendNext(weapons.CurrentWeaponBehaviorComponent.shooting);
				stream.SendNext(ironSight.reloading);
				stream.SendNext(reaction);
				// Reaction is cleared once sent, so one hit is reported in one packet only.
				reaction = false;
				stream.SendNext(weapons.currentWeapon);
				stream.SendNext(fpsPlayer.hitPoints);
				// Weapon 15 is sent as the knife flag.
				stream.SendNext(weapons.currentWeapon == 15);
			}
		}
		else
		{
			correctPlayerPos = (Vector3)stream.ReceiveNext();
			// Received yaw is turned by -15 degrees before being applied to the SWAT model.
			correctPlayerRot = (Quaternion)stream.ReceiveNext() * Quaternion.Euler(0f, -15f, 0f);
			aimTo = (float)stream.ReceiveNext();
			state = (int)stream.ReceiveNext();
			float moveX = (float)stream.ReceiveNext();
			float moveY = (float)stream.ReceiveNext();
			direction = new Vector2(moveX, moveY);
			if (state == 1)
			{
				// Animator speed follows input strength: moveX 0.3 and moveY 0.4 give 0.5; a tiny
				// input is raised to 0.4 and a large one capped at 1.2.
				speed = Mathf.Clamp(Mathf.Sqrt(moveX * moveX + moveY * moveY), 0.4f, 1.2f);
			}
			else
			{
				speed = 1f;
			}
			fire = (bool)stream.ReceiveNext();
			if (fire)
			{
				Fire();
			}
			reloading = (bool)stream.ReceiveNext();
			if (reloading)
			{
				Reload();
			}
			reaction = (bool)stream.ReceiveNext();
			currentWeapon = (int)stream.ReceiveNext();
			// Weapon models are switched only on a change; the model index is one less than the
			// weapon number.
			if (prevWeapon != currentWeapon)
			{
				EnableWeapon(currentWeapon - 1);
			}
			prevWeapon = currentWeapon;
			health = (float)stream.ReceiveNext();
			if (!isDead)
			{
				animator.SetFloat(SWATAnimStates.vx, moveX);
				animator.SetFloat(SWATAnimStates.vy, moveY);
				animator.SetBool(SWATAnimStates.rifle_fire, fire);
				animator.SetBool(SWATAnimStates.reload, reloading);
				if (reaction)
				{
					lastReaction = Time.time;
					animator.SetTrigger(SWATAnimStates.reaction);
				}
				// The knife flag is read and applied only while the player is alive.
				animator.SetBool(SWATAnimStates.knife, (bool)stream.ReceiveNext());
			}
		}
	}

	private void Update()
	{
		isDead = false;
		PlayerData player = PlayerManager.GetPlayer(photonView.ownerId);
		if (player != null)
		{
			// Death comes from PlayerManager's alive flag, not from health; with no player record
			// the body counts as alive.
			isDead = !PlayerManager.GetPlayer(photonView.ownerId).alive;
		}
		if (!photonView.isMine)
		{
			animator.SetBool(SWATAnimStates.death, isDead);
			bool isKnife = animator.GetBool(SWATAnimStates.knife);
			// A gap above 5 units snaps the body to the target instead of sliding it across the
			// map.
			if (Vector3.Distance(base.transform.position, correctPlayerPos) > 5f)
			{
				base.transform.position = correctPlayerPos;
			}
			base.transform.position = Vector3.Lerp(base.transform.position, correctPlayerPos, Time.deltaTime * 5f);
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, correctPlayerRot, Time.deltaTime * 5f);
			if (isDead)
			{
				// A dead player's aim is pulled to 0.3.
				aimTo = 0.3f;
			}
			aim = Mathf.Lerp(aim, aimTo, Time.deltaTime * 4f);
			animator.SetFloat(SWATAnimStates.aim, aim - 0.1f);
			if (reloading || isKnife || Time.time < lastReaction + 2f || isDead)
			{
				weapon.localRotation = Quaternion.identity;
			}
			else
			{
				weapon.LookAt(leftWeaponPos);
			}
			// Turn in place: the yaw gap, clamped to ±20 degrees, drives the walk animation when
			// the player isn't moving. A 10 degree gap targets vx 1 (10/5 clamped) and plays at
			// speed 0.5 (10/20).
			float turnAngle = Mathf.Clamp(correctPlayerRot.eulerAngles.y - t.eulerAngles.y, -20f, 20f);
			if (Mathf.Abs(turnAngle) > 1f && direction.magnitude < 0.05f)
			{
				animator.SetFloat(SWATAnimStates.vx, Mathf.SmoothStep(animator.GetFloat(SWATAnimStates.vx), Mathf.Clamp(turnAngle / 5f, -1f, 1f), Time.deltaTime * 4f));
				animator.SetInteger(SWATAnimStates.state, 1);
				animator.speed = Mathf.Abs(turnAngle) / 20f;
			}
			else
			{
				animator.SetInteger(SWATAnimStates.state, state);
				animator.speed = speed;
			}
			// The cached camera is replaced whenever it is disabled or inactive, since the active
			// camera can change.
			if (vCam == null || !vCam.enabled || !vCam.gameObject.activeInHierarchy)
			{
				vCam = Camera.main;
			}
			Transform camTransform = vCam.transform;
			Vector3 camPosition = camTransform.position;
			float camDistance = (pName.position - camTransform.position).magnitude;
			Vector3 heightOffset = camTransform.position - pName.position;
			heightOffset.x = (heightOffset.z = 0f);
			pName.LookAt(camTransform.position - heightOffset);
			pName.rotation = camTransform.rotation;
			float visible = 1f;
			// The nameplate is hidden when anything on layer mask 1024 lies between the camera and
			// a point 2.75 units above the player.
			if (Physics.Raycast(camPosition, t.position + Vector3.up * 2.75f - camPosition, (t.position + Vector3.up * 2.75f - camPosition).magnitude, 1024))
			{
				visible = 0f;
			}
			bool isEnemy = false;
			if (PlayerManager.GetMySelf != null)
			{
				// Deathmatch treats teammates as enemies, so every other player's name shows red
				// there.
				isEnemy = PlayerManager.GetMySelf.team != PlayerManager.GetTeam(photonView.ownerId) || (PlayerManager.GetMySelf.team == PlayerManager.GetTeam(photonView.ownerId) && LevelManager.instance.gameMode == GameMode.Deathmatch);
			}
			pNameMaterial.color = ((!isEnemy) ? new Color(0f, 0.9f, 0f, 0.7f) : new Color(1f, 0f, 0f, 0.7f));
			// Nameplate size grows with distance: 6 units gives 0.5, 24 units gives 1.5, both the
			// clamp limits.
			pName.localScale = Vector3.Lerp(pName.localScale, Vector3.one * (visible * Mathf.Clamp(camDistance / 12f, 0.5f, 1.5f)), Time.deltaTime * 16f);
			if (fire && !isKnife && !isDead)
			{
				flash.localRotation = Quaternion.Euler(0f, 0f, (int)(Time.time * 360f * Time.deltaTime * 77f / 17f) * 17 % 360);
				flash.localScale = Vector3.one * Random.Range(0.3f, 2f);
				// Random.Range(1, 10) returns 1 to 9, so the flash shows in about 4 of 9 frames
				// while firing.
				flash.GetComponent<Renderer>().enabled = Random.Range(1, 10) > 5;
			}
			else
			{
				flash.GetComponent<Renderer>().enabled = false;
			}
			if (isInvulnerable)
			{
				// Countdown shows whole seconds left: 1.2 seconds after the start prints "[1]".
				pName.GetComponent<TextMesh>().text = "[" + (int)(3f - Time.time + vulnerabilityStarted) + "]  " + photonView.owner.name;
			}
		}
		else
		{
			health = fpsPlayer.hitPoints;
			// The owner's rigidbody stops being simulated while dead.
			rigid.isKinematic = isDead;
		}
		// Hits and collisions are off for a dead body on every client.
		col.enabled = !isDead;
		// Invulnerability lasts 3 seconds from vulnerabilityStarted; the remote nameplate then
		// shows the plain name again.
		if (isInvulnerable && Time.time - vulnerabilityStarted > 3f)
		{
			isInvulnerable = false;
			if (!photonView.isMine)
			{
				pName.GetComponent<TextMesh>().text = photonView.owner.name;
			}
		}
	}

	public void Fire()
	{
		// Only remote copies play shots, at most once per nextFire (0.1 s), since the owner's
		// weapon makes its own sound.
		if (Time.time > lastFire + nextFire && !photonView.isMine)
		{
			lastFire = Time.time;
			fireAS.Play();
		}
	}

	public void Reload()
	{
		if (!photonView.isMine && !reloadAS.isPlaying)
		{
			reloadAS.Play();
		}
	}

	/// <summary>
	/// A remote copy can't set the owner's flag, so it asks the owner by RPC; the owner then sends
	/// reaction in its next packet.
	/// </summary>
	public void GetDamage()
	{
		if (photonView.isMine)
		{
			reaction = true;
		}
		else
		{
			photonView.RPC("Reaction", photonView.owner, null);
		}
	}

	public void ReceiveDamageFromPlayer(PlayerCollisionInfo p)
	{
		// Runs on the client that landed the hit: hits on a body under 1 health or an invulnerable
		// player are ignored.
		if (health >= 1f && !PlayerManager.GetInvulnerabality(photonView.ownerId))
		{
			photonView.RPC("ReceiveDamageFromPlayerRPC", photonView.owner, p.damage, p.playerID, (byte)p.team, p.limb, p.direction, p.force);
			// Blood spawns here with isLocal true, enabling the headshot slow-motion camera, and
			// on every other client with isLocal false.
			InstantiateBlood(p.hitPoint, p.hitNormal, p.hitAreaName == "BodyPartHead", true);
			photonView.RPC("InstantiateBlood", PhotonTargets.Others, p.hitPoint, p.hitNormal, p.hitAreaName == "BodyPartHead", false);
			GetDamage();
		}
	}

	/// <summary>
	/// Runs on the owner of the hit body, who alone holds the real hit points.
	/// </summary>
	[RPC]
	public void ReceiveDamageFromPlayerRPC(float damage, int id, byte team, string limb, Vector3 direction, int force)
	{
		if (LevelManager.instance.gameMode != GameMode.ZombieInfection)
		{
			// ApplyDamage returning true means the hit was fatal; other clients then get KillSelf
			// with the ragdoll outfit: the player's own in Deathmatch, else 9 for Red and 1
			// otherwise.
			if (GetComponentInChildren<FPSPlayer>().ApplyDamage(damage, id, team))
			{
				if (LevelManager.instance.gameMode == GameMode.Deathmatch)
				{
					photonView.RPC("KillSelf", PhotonTargets.Others, limb, direction, force, PlayerManager.GetOutfit(PhotonNetwork.player.ID), PlayerPrefs.GetInt("Flag"));
				}
				else if (PlayerManager.GetTeam(PhotonNetwork.player.ID) == Team.Red)
				{
					photonView.RPC("KillSelf", PhotonTargets.Others, limb, direction, force, 9, PlayerPrefs.GetInt("Flag"));
				}
				else
				{
					photonView.RPC("KillSelf", PhotonTargets.Others, limb, direction, force, 1, PlayerPrefs.GetInt("Flag"));
				}
			}
		}
		else if (PlayerManager.GetTeam(PhotonNetwork.player.ID) == Team.Red)
		{
			if (GetComponentInChildren<FPSPlayer>().ApplyDamage(damage, id, team))
			{
				if (PlayerManager.GetTeam(PhotonNetwork.player.ID) == Team.Red)
				{
					photonView.RPC("KillSelf", PhotonTargets.Others, limb, direction, force, 11, PlayerPrefs.GetInt("Flag"));
				}
				else
				{
					photonView.RPC("KillSelf", PhotonTargets.Others, limb, direction, force, 1, PlayerPrefs.GetInt("Flag"));
				}
			}
		}
		else
		{
			LevelManager.instance.AddScore(id, 50f, false);
			LevelManager.instance.AssignToTeam(Team.Red, false);
			LevelManager.instance.CheckTeams();
			LevelManager.instance.playerWeapons.DropWeapons();
		}
		// Every hit scores damage times 0.032 for the attacker, so 25 damage gives 0.8; the last
		// argument tells whether the local player is now below 1 hit point.
		LevelManager.instance.AddScore(id, damage * 0.032f, LevelManager.instance.fpsPlayer.hitPoints < 1f);
	}

	[RPC]
	public void Reaction()
	{
		reaction = true;
	}

	[RPC]
	public void ToggleBody(bool isOn, Vector3 position)
	{
		// Hiding the body also disables this component's Update; showing it again clears dying so
		// KillSelf can run on the next death.
		base.gameObject.SetActive(isOn);
		if (isOn)
		{
			dying = false;
			correctPlayerPos = position;
			base.transform.position = position;
		}
	}

	[RPC]
	public void InstantiateBlood(Vector3 point, Vector3 normal, bool isHeadshot, bool isLocal)
	{
		// Only one blood effect is spawned per nextBlood interval; each lasts 2 seconds.
		if (Time.time > lastBlood + nextBlood)
		{
			lastBlood = Time.time;
			GameObject bloodObject = Object.Instantiate(blood, point, Quaternion.identity);
			Object.Destroy(bloodObject, 2f);
			// The slow-motion cooldown is static, so all players share it; the next one is 15 to
			// 21 seconds away.
			if (isLocal && isHeadshot && Time.time > nextSlowMotion)
			{
				nextSlowMotion = Time.time + Random.Range(15, 22);
				// Particles start later the farther the camera is, half a second per unit.
				bloodObject.GetComponent<ParticleSystem>().startDelay = Vector3.Distance(Camera.main.transform.position, point) / 2f;
				GameObject slowMotionCamera = Object.Instantiate((GameObject)Resources.Load("SlowMotionCamera"));
				slowMotionCamera.transform.position = point + normal * 1.25f;
				// The slow-motion camera sits 1.25 units off the surface and looks back along the
				// normal at the hit point.
				slowMotionCamera.transform.forward = -normal;
			}
		}
	}

	[RPC]
	public void KillSelf(string limb, Vector3 direction, int force, int outfit, int flag)
	{
		// The dying flag ignores repeated KillSelf calls until ToggleBody shows the body again.
		if (!dying)
		{
			dying = true;
			// Elimination keeps the body and plays the death animation; other modes swap in a
			// ragdoll at the current pose and hide the body.
			if (LevelManager.instance.gameMode == GameMode.Elimination)
			{
				animator.SetBool(SWATAnimStates.death, true);
			}
			else
			{
				CreateRagdoll ragdoll = Object.Instantiate(deathPrefab, base.transform.position, base.transform.rotation).GetComponent<CreateRagdoll>();
				ragdoll.targetCharacter = t;
				ragdoll.hitDirection = direction;
				ragdoll.hitLimb = limb;
				ragdoll.force = force;
				ragdoll.Instantiate(outfit, flag);
				ToggleBody(false, correctPlayerPos);
			}
		}
	}

	private void EnableWeapon(int weapon)
	{
		// All weapon models are hidden first, so an index outside either array leaves none shown
		// and the fire clip unchanged.
		for (int i = 0; i < weaponList.Length; i++)
		{
			weaponList[i].SetActive(false);
		}
		if (weapon < 0 || weapon >= weaponList.Length || weapon >= weaponSounds.Length)
		{
			return;
		}
		fireAS.clip = weaponSounds[weapon];
		weaponList[weapon].SetActive(true);
	}

	public void SetOutfit(int outfit)
	{
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			if (meshRenderers[i] != null)
			{
				// Outfit is an index into outfits; a value outside it throws.
				meshRenderers[i].material = outfits[outfit];
			}
		}
		LightBulbs lightBulbs = GetComponentInChildren<LightBulbs>();
		if (lightBulbs != null)
		{
			// LightBulbs rereads the materials because the ones it used were just replaced.
			lightBulbs.GetAffectedMaterials();
		}
	}

	public void SetFlag(int f)
	{
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			if (meshRenderers[i] != null)
			{
				// The flag is a texture offset on each renderer's second material slot.
				meshRenderers[i].materials[1].SetTextureOffset("_MainTex", Utility.GetFlagOffset(f));
			}
		}
	}

	private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
	}

	private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		// Destroys a body left without an owner after a player disconnects.
		if (photonView.owner == null && base.gameObject != null)
		{
			PhotonNetwork.Destroy(base.gameObject);
		}
	}
}
