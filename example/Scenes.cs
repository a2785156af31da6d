// The engine's part: builds the game's scenes in code (engine scenes are not written as files), with
// blank placeholder art, registers the prefabs the scripts load as Resources, and starts a scene the way
// the menu leaves the game (PlayerPrefs set, joined to the Photon stand-in's room).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All members are static; Start is the only public entry, and every other method runs from it or
/// from the two scene builders it registers with Host.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// One scene serves every game mode; BuildLevel reads the mode back from PlayerPrefs, not from
	/// this name.
	/// </summary>
	public const string Level = "level1";
	public const string Customize = "customize";

	/// <summary>
	/// Maps the scene argument of Start to the mode stored in PlayerPrefs. A name that is neither
	/// Customize nor a key here throws KeyNotFoundException at the lookup in Start, after the host
	/// has already been reset and the prefabs registered.
	/// </summary>
	public static readonly Dictionary<string, GameMode> Modes = new Dictionary<string, GameMode>
	{
		{ "deathmatch", GameMode.Deathmatch },
		{ "teamdeathmatch", GameMode.TeamDeathmatch },
		{ "capturetheflag", GameMode.CaptureTheFlag },
		{ "hostagerescue", GameMode.HostageRescue },
		{ "zombieinfection", GameMode.ZombieInfection },
		{ "survival", GameMode.Survival },
	};

	// Where AdNetAds in the customize scene fetches its ad (the ad-service stand-in); null: no ad banner.
	public static string AdServicePath;

	// Starts "customize" or one of the level modes. localId is this client's Photon id; masterId -1 makes
	// it Photon's master, any other id joins a room whose master is that (remote) player.
	public static void Start(string scene, int localId = 1, int masterId = -1, string dataPath = null)
	{
		// Reset runs before any registration, so each call to Start registers the scene builders
		// and prefabs afresh on the reset host; dataPath goes only to Host.Reset.
		Host.Reset(dataPath);
		PhotonHost.Reset();
		Host.RegisterScene(Level, BuildLevel);
		Host.RegisterScene(Customize, BuildCustomize);
		RegisterPrefabs();

		// A name already stored is kept; otherwise the local id makes the default, e.g. localId 2
		// gives "Player 2".
		if (!PlayerPrefs.HasKey("PlayerName"))
			PlayerPrefs.SetString("PlayerName", "Player " + localId);
		// Every start is a networked one: LevelManager.Awake reads IsSinglePlayer 0 as false, so
		// IsMasterClient then depends on the Photon master id.
		PlayerPrefs.SetInt("LevelToBeLoaded", 1);
		PlayerPrefs.SetInt("IsSinglePlayer", 0);
		// Customize returns before GameMode is written and before any room is joined, so that
		// scene runs with no Photon room.
		if (scene == Customize)
		{
			Host.LoadScene(Customize);
			return;
		}
		// Stored as an int; BuildLevel and LevelManager.Awake cast it back to GameMode.
		PlayerPrefs.SetInt("GameMode", (int)Modes[scene]);
		// The remote master is added before the local player joins, so the room already has its
		// master, e.g. Start("deathmatch", 2, 1) adds "Player 1" and then joins as id 2 under
		// master 1.
		if (masterId != -1)
			PhotonHost.AddPlayer(masterId, "Player " + masterId);
		PhotonHost.JoinRoom(localId, PlayerPrefs.GetString("PlayerName"), masterId);
		// The level loads only after the room is joined, because LevelManager reads
		// PhotonNetwork.masterClient when it places the local player.
		Host.LoadScene(Level);
	}

	/// <summary>
	/// With a null parent the object stays at the scene root; SetParent with worldPositionStays
	/// false makes x, y, z local to the parent.
	/// </summary>
	static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
	{
		GameObject g = new GameObject(name);
		if (parent != null)
			g.transform.SetParent(parent.transform, false);
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	/// <summary>
	/// isTrigger decides whether the box only reports overlaps (kits, hostages, flags, rescue zone)
	/// or blocks as a solid collider.
	/// </summary>
	static BoxCollider Box(GameObject g, Vector3 size, bool isTrigger)
	{
		BoxCollider c = g.AddComponent<BoxCollider>();
		c.size = size;
		c.isTrigger = isTrigger;
		return c;
	}

	/// <summary>
	/// Every texture is a blank 4x4; only its name tells one from another.
	/// </summary>
	static Texture2D Tex(string name)
	{
		Texture2D t = new Texture2D(4, 4);
		t.name = name;
		return t;
	}

	/// <summary>
	/// Names run from name0 to name(count-1), e.g. Texs("Ping", 4) gives Ping0 to Ping3.
	/// </summary>
	static Texture2D[] Texs(string name, int count)
	{
		Texture2D[] t = new Texture2D[count];
		for (int i = 0; i < count; i++)
			t[i] = Tex(name + i);
		return t;
	}

	/// <summary>
	/// Each material gets its own blank main texture of the same name, so no two materials share a
	/// texture.
	/// </summary>
	static Material Mat(string name)
	{
		Material m = new Material(Shader.Find("Standard"));
		m.name = name;
		m.mainTexture = Tex(name);
		return m;
	}

	/// <summary>
	/// Every call builds new materials, so two calls with the same name give distinct arrays with
	/// equal names (Outfit0 to Outfit11 exist twice, once for CreateRagdoll and once for
	/// NetworkSWAT).
	/// </summary>
	static Material[] Mats(string name, int count)
	{
		Material[] m = new Material[count];
		for (int i = 0; i < count; i++)
			m[i] = Mat(name + i);
		return m;
	}

	static AudioClip[] Clips(string name, int count)
	{
		AudioClip[] c = new AudioClip[count];
		for (int i = 0; i < count; i++)
			c[i] = new AudioClip(name + i, 1f);
		return c;
	}

	/// <summary>
	/// Slot 0 holds the outfit and slot 1 a new "Flag" material, so code that swaps outfits or
	/// flags can work on fixed slot indexes.
	/// </summary>
	static SkinnedMeshRenderer Body(GameObject parent, string name, Material outfit)
	{
		SkinnedMeshRenderer r = Obj(name, parent).AddComponent<SkinnedMeshRenderer>();
		r.sharedMaterials = new Material[] { outfit, Mat("Flag") };
		return r;
	}

	/// <summary>
	/// The same names are used for the ragdoll's physical bones and for the empty bone children of
	/// the remote SWAT model, so the two hierarchies line up by name.
	/// </summary>
	static readonly string[] Bones = { "mixamorig:Hips", "mixamorig:Spine1", "mixamorig:Head" };

	// ---------------------------------------------------------------- prefabs
	static void RegisterPrefabs()
	{
		// Each template is registered under the name that Resources.Load or
		// PhotonNetwork.Instantiate asks for. The Blood and SWATRagdoll objects built here are
		// also handed to PlayerPrefab, so NetworkSWAT refers to the same registered templates.
		GameObject blood = Host.Prefab("Blood");
		blood.AddComponent<ParticleSystem>();
		Host.RegisterResource("Blood", blood);

		GameObject slowMotion = Host.Prefab("SlowMotionCamera");
		slowMotion.AddComponent<Camera>();
		slowMotion.AddComponent<SlowMotionCamera>();
		Host.RegisterResource("SlowMotionCamera", slowMotion);

		GameObject ragdoll = Host.Prefab("SWATRagdoll");
		ragdoll.AddComponent<AudioSource>();
		// Each bone gets a solid 0.3 box and a non-kinematic Rigidbody, so the ragdoll falls under
		// physics.
		foreach (string bone in Bones)
		{
			GameObject b = Obj(bone, ragdoll);
			Box(b, Vector3.one * 0.3f, false);
			b.AddComponent<Rigidbody>();
		}
		CreateRagdoll createRagdoll = ragdoll.AddComponent<CreateRagdoll>();
		createRagdoll.isSwat = true;
		createRagdoll.deathClips = Clips("Death", 2);
		createRagdoll.outfits = Mats("Outfit", 12);
		createRagdoll.dissovleMaterial = Mat("Dissolve");
		createRagdoll.meshRenderers = new SkinnedMeshRenderer[5];
		// All five body renderers start in the first of CreateRagdoll's own twelve outfits.
		for (int i = 0; i < 5; i++)
			createRagdoll.meshRenderers[i] = Body(ragdoll, "Mesh" + i, createRagdoll.outfits[0]);
		Host.RegisterResource("SWATRagdoll", ragdoll);

		GameObject kit = Host.Prefab("FirstAidKit");
		kit.AddComponent<PhotonView>();
		Box(kit, Vector3.one, true);
		kit.AddComponent<FirstAidKitManager>();
		Host.RegisterResource("FirstAidKit", kit);

		GameObject hostage = Host.Prefab("Hostage");
		hostage.AddComponent<PhotonView>();
		// The hostage's 1x2x1 box is a trigger, so players can walk into it and it does not block
		// them.
		Box(hostage, new Vector3(1, 2, 1), true);
		HostageManager hostageManager = hostage.AddComponent<HostageManager>();
		hostageManager.agent = hostage.AddComponent<NavMeshAgent>();
		hostageManager.animator = hostage.AddComponent<Animator>();
		hostageManager.hostageTeam = Team.Red;
		hostageManager.isCarriable = true;
		Host.RegisterResource("Hostage", hostage);

		// Registered last because it needs the blood and ragdoll templates built above.
		Host.RegisterResource("Player", PlayerPrefab(blood, ragdoll));
	}

	// The player: NetworkSWAT on the root, FPS/Player for the local player, SWAT for a remote one.
	static GameObject PlayerPrefab(GameObject blood, GameObject ragdoll)
	{
		GameObject root = Host.Prefab("Player");
		GameObject fps = Obj("FPS", root);
		// The body sits one unit above the FPS node; the "Player" tag lets tag lookups find the
		// local body.
		GameObject player = Obj("Player", fps, 0, 1, 0);
		player.tag = "Player";
		player.layer = 11;
		Box(player, new Vector3(1, 2, 1), false);
		player.AddComponent<Rigidbody>();
		FPSPlayer fpsPlayer = player.AddComponent<FPSPlayer>();
		player.AddComponent<InputControl>();
		player.AddComponent<Ironsights>();
		FPSRigidBodyWalker walker = player.AddComponent<FPSRigidBodyWalker>();
		PlayerWeapons weapons = player.AddComponent<PlayerWeapons>();
		GameObject weaponContainer = Obj("Weapons", player);
		// Sixteen slots, each starting with 30 rounds loaded and 90 in reserve; the sixteen remote
		// guns and fire clips below match these slots by index.
		weapons.weaponOrder = new GameObject[16];
		for (int i = 0; i < weapons.weaponOrder.Length; i++)
		{
			weapons.weaponOrder[i] = Obj("Weapon" + i, weaponContainer);
			WeaponBehavior behavior = weapons.weaponOrder[i].AddComponent<WeaponBehavior>();
			behavior.bulletsLeft = 30;
			behavior.ammo = 90;
		}
		// Slots 8 and 12 index weaponOrder, so weaponOrder must keep at least 13 entries.
		weapons.primaryWeapon = weapons.currentWeapon = 8;
		weapons.secondaryWeapon = 12;
		// At 0.7 above the body the camera is 1.7 above the root; the MainCamera tag makes
		// Camera.main return it.
		GameObject cam = Obj("Main Camera", player, 0, 0.7f, 0);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraKick>().playerObj = player;
		SmoothMouseLook mouseLook = cam.AddComponent<SmoothMouseLook>();
		GameObject weaponCam = Obj("Weapon Camera", cam);
		fpsPlayer.weaponCam = weaponCam.AddComponent<Camera>();

		// The radar moves with the player: MapManager draws the player's icon at its own position.
		GameObject radar = Obj("Radar", player);
		GameObject radarCam = Obj("Radar Camera", radar, 0, 0, -1);
		GameObject map = Obj("Map", radar);
		map.AddComponent<MeshRenderer>().sharedMaterial = Mat("Map");
		MapManager mapManager = radar.AddComponent<MapManager>();
		mapManager.cam = radarCam.AddComponent<Camera>();
		mapManager.map = map.transform;
		mapManager.enemyTexture = Tex("Enemy");
		mapManager.friendlyTexture = Tex("Friendly");
		mapManager.blueFlagTexture = Tex("BlueFlag");
		mapManager.redFlagTexture = Tex("RedFlag");
		mapManager.hostageTexture = Tex("Hostage");
		mapManager.playerTexture = Tex("Player");
		mapManager.rescueZonTexture = Tex("RescueZone");
		mapManager.FPSWalkerComponent = walker;
		mapManager.MouseLookComponent = mouseLook;

		// SWAT is a sibling of FPS under the same root, so one instantiated prefab carries both
		// the local first-person rig and the body others see.
		GameObject swat = Obj("SWAT", root);
		swat.layer = 27;
		Box(swat, new Vector3(1, 2, 1), false);
		swat.AddComponent<Animator>();
		GameObject nameTag = Obj("Name", swat, 0, 2.75f, 0);
		nameTag.AddComponent<TextMesh>();
		nameTag.AddComponent<MeshRenderer>().sharedMaterial = Mat("Name");
		foreach (string bone in Bones)
			Obj(bone, swat);
		GameObject weapon = Obj("Weapon", swat, 0.3f, 1.4f, 0.3f);
		Obj("Flash", weapon).AddComponent<MeshRenderer>().sharedMaterial = Mat("Flash");
		GameObject[] weaponList = new GameObject[16];
		for (int i = 0; i < weaponList.Length; i++)
			weaponList[i] = Obj("Gun" + i, weapon);

		// The first source is the fire source and the second the reload source, which gets a
		// Reload clip while the fire source starts empty.
		AudioSource fireAS = root.AddComponent<AudioSource>();
		AudioSource reloadAS = root.AddComponent<AudioSource>();
		reloadAS.clip = new AudioClip("Reload", 1f);
		root.AddComponent<PhotonView>();
		root.AddComponent<TeamManager>();
		root.AddComponent<WalkieTalkie>();
		NetworkSWAT networkSWAT = root.AddComponent<NetworkSWAT>();
		networkSWAT.fireAS = fireAS;
		networkSWAT.reloadAS = reloadAS;
		networkSWAT.playerCamera = cam.transform;
		networkSWAT.weapons = weapons;
		networkSWAT.weapon = weapon.transform;
		// The left and right weapon positions mirror each other across x; the flag node sits
		// behind the body at z -0.3.
		networkSWAT.leftWeaponPos = Obj("LeftWeaponPos", swat, 0.3f, 1.4f, 1f).transform;
		networkSWAT.rightWeaponPos = Obj("RightWeaponPos", swat, -0.3f, 1.4f, 1f).transform;
		networkSWAT.flagCarriageNode = Obj("FlagNode", swat, 0, 1.5f, -0.3f).transform;
		networkSWAT.blood = blood;
		networkSWAT.deathPrefab = ragdoll;
		networkSWAT.weaponList = weaponList;
		networkSWAT.weaponSounds = Clips("Fire", 16);
		networkSWAT.outfits = Mats("Outfit", 12);
		// The single body is made with the first of this fresh outfit set, and LightBulbs below
		// affects its object.
		networkSWAT.meshRenderers = new SkinnedMeshRenderer[] { Body(swat, "Body", networkSWAT.outfits[0]) };
		networkSWAT.lodGroup = swat.AddComponent<LODGroup>();
		swat.AddComponent<LightBulbs>().affectedObjects = new GameObject[] { networkSWAT.meshRenderers[0].gameObject };
		return root;
	}

	// ---------------------------------------------------------------- level
	static void BuildLevel()
	{
		// The mode comes from PlayerPrefs, where Start stored it.
		GameMode mode = (GameMode)PlayerPrefs.GetInt("GameMode");
		// One GUISkin is shared by the mode manager, the game log, the shop and the flags.
		GUISkin skin = new GUISkin();
		// Roots are built inactive and collected here, so Unity runs Awake on their components
		// only at the activation loop below, after every field has been wired.
		List<GameObject> roots = new List<GameObject>();

		GameObject level = Obj("Level", null);
		level.SetActive(false);
		roots.Add(level);
		LevelManager manager;
		// The default branch catches Survival and also any stored int that matches none of the
		// cases.
		switch (mode)
		{
		case GameMode.Deathmatch: manager = level.AddComponent<DeathmatchManager>(); break;
		case GameMode.TeamDeathmatch: manager = level.AddComponent<TeamDeathmatchManager>(); break;
		case GameMode.CaptureTheFlag: manager = level.AddComponent<CaptureTheFlagManager>(); break;
		case GameMode.HostageRescue: manager = level.AddComponent<HostageRescueManager>(); break;
		case GameMode.ZombieInfection: manager = level.AddComponent<ZombieInfectionManager>(); break;
		default: manager = level.AddComponent<SurvivalManager>(); break;
		}
		manager.skin = skin;
		GameObject spawns = Obj("Spawn Points", level);
		// Four points along x at -30, -10, 10 and 30 (-30 + 20 * i), all at z -30; GetSpawnPoint
		// picks among them at random.
		manager.playerSpawnPoints = new Transform[4];
		for (int i = 0; i < 4; i++)
			manager.playerSpawnPoints[i] = Obj("SpawnPoint" + i, spawns, -30 + 20 * i, 0, -30).transform;

		GameObject network = Obj("Network", null);
		network.SetActive(false);
		roots.Add(network);
		// The id is fixed and every client runs the same builder, so view 1 names this object
		// everywhere. PhotonView calls [RPC] methods on every MonoBehaviour of its GameObject, so
		// this one view carries the RPCs of all the managers added beside it.
		network.AddComponent<PhotonView>().viewID = 1;
		network.AddComponent<NetworkManager>();
		network.AddComponent<PlayerManager>();
		network.AddComponent<GameLogManager>().skin = skin;
		ConnectionManager connection = network.AddComponent<ConnectionManager>();
		connection.connectionTextures = Texs("Ping", 4);
		manager.connectionManager = connection;

		// One shop texture per shipped weapon: the array lengths follow the primary and secondary
		// counts in the "weapons" text asset.
		WeaponAttributes shipped = WeaponAttributes.Load(true, Resources.Load<TextAsset>("weapons").text);
		GameObject shop = Obj("Shop", null);
		shop.SetActive(false);
		roots.Add(shop);
		ShopManager shopManager = shop.AddComponent<ShopManager>();
		shopManager.skin = skin;
		shopManager.progressBar = Tex("ProgressBar");
		shopManager.progressBarPossible = Tex("ProgressBarPossible");
		shopManager.progressBarBg = Tex("ProgressBarBg");
		shopManager.primaryWeaponTextures = Texs("Primary", shipped.PrimaryWeapons.Count);
		shopManager.secondaryWeaponTextures = Texs("Secondary", shipped.SecondaryWeapons.Count);
		shopManager.buySoundFX = new AudioClip("Buy", 1f);
		shopManager.buyAmmoSoundFX = new AudioClip("BuyAmmo", 1f);
		manager.shopManager = shopManager;

		GameObject touch = Obj("Touch Controls", null);
		roots.Add(touch);
		// Each button's name is the same string LevelManager.UpdateButtons passes to
		// EasyButton.SetActive.
		foreach (string button in new string[] { "PrimaryFireButton", "SecondaryFireButton", "ReloadButton", "SwitchWeaponsButton", "ShopButton", "PauseButton", "HealthPackButton", "SkipButton", "RepairButton" })
			Obj(button, touch).AddComponent<EasyButton>().buttonName = button;
		Obj("MoveJoystick", touch).AddComponent<EasyJoystick>();

		GameObject tools = Obj("Tools", null);
		tools.SetActive(false);
		roots.Add(tools);
		tools.AddComponent<Mivalix.GameConsole>().isConsoleEnabled = true;
		// Its own object: ScreenshotManager keeps the first one over level loads and destroys a later one's object.
		GameObject screenshots = Obj("Screenshots", null);
		roots.Add(screenshots);
		screenshots.AddComponent<ScreenshotManager>();

		if (mode == GameMode.CaptureTheFlag)
		{
			// The red flag stands at z 40 and the blue flag at z -40, opposite ends of the spawn
			// row at z -30.
			roots.Add(Flag(Team.Red, new Vector3(0, 0, 40), skin));
			roots.Add(Flag(Team.Blue, new Vector3(0, 0, -40), skin));
		}
		if (mode == GameMode.HostageRescue)
		{
			GameObject hostageSpawns = Obj("Hostage Spawn Points", null);
			roots.Add(hostageSpawns);
			// Hostage spawns sit at (20, 0, 20) and (-20, 0, 20).
			Obj("HostageSpawn0", hostageSpawns, 20, 0, 20);
			Obj("HostageSpawn1", hostageSpawns, -20, 0, 20);
			// The zone is not added to roots, so it is still inactive after the activation loop;
			// the manager only gets a reference to it.
			GameObject rescueZone = Obj("Rescue Zone", null, 0, 0, -45);
			rescueZone.layer = 29;
			Box(rescueZone, new Vector3(10, 4, 10), true);
			rescueZone.SetActive(false);
			manager.rescueZone = rescueZone;
		}
		if (mode == GameMode.Survival)
		{
			GameObject barriers = Obj("Barriers", null);
			barriers.SetActive(false);
			roots.Add(barriers);
			for (int b = 0; b < 2; b++)
			{
				// Two barriers at x 0 and 10, z 10; their ids start at 1, and belongsToLevel is 1,
				// the same value Start stores as LevelToBeLoaded.
				GameObject barrier = Obj("Barrier" + b, barriers, 10 * b, 0, 10);
				barrier.AddComponent<AudioSource>();
				BarrierManager barrierManager = barrier.AddComponent<BarrierManager>();
				barrierManager.barrierId = b + 1;
				barrierManager.belongsToLevel = 1;
				barrierManager.dropClips = Clips("Drop", 2);
				barrierManager.hitClips = Clips("Hit", 2);
				barrierManager.restoreClips = Clips("Restore", 2);
				barrierManager.repairClip = new AudioClip("Repair", 1f);
				barrierManager.barriers = new GameObject[4];
				for (int i = 0; i < 4; i++)
				{
					// Four 0.4-high pieces stacked at heights 0, 0.5, 1.0 and 1.5. Being kinematic
					// without gravity, they stay put until code moves them.
					GameObject piece = Obj("Piece" + i, barrier, 0, 0.5f * i, 0);
					Box(piece, new Vector3(2, 0.4f, 0.2f), false);
					Rigidbody body = piece.AddComponent<Rigidbody>();
					body.isKinematic = true;
					body.useGravity = false;
					piece.AddComponent<BarrierRepairer>();
					barrierManager.barriers[i] = piece;
				}
			}
		}

		// All fields are now set, so Awake runs on every root with its references in place;
		// activating an already active root changes nothing.
		foreach (GameObject root in roots)
			root.SetActive(true);

		// A survival level has the player in it from the start: no mode manager spawns him.
		if (mode == GameMode.Survival)
		{
			// The player appears at the first spawn point, (-30, 0, -30), from the "Player"
			// template that RegisterPrefabs registered.
			GameObject player = PhotonNetwork.Instantiate("Player", manager.playerSpawnPoints[0].position, Quaternion.identity, 0);
			manager.fpsPlayer = player.GetComponentInChildren<FPSPlayer>();
			manager.playerWeapons = player.GetComponentInChildren<PlayerWeapons>();
		}
	}

	static GameObject Flag(Team team, Vector3 position, GUISkin skin)
	{
		// The name comes from the enum's text, e.g. "Red Flag".
		GameObject flag = Obj(team + " Flag", null, position.x, position.y, position.z);
		flag.SetActive(false);
		// Fixed ids 2 and 3 stay clear of the Network object's 1 and match on every client that
		// runs this builder.
		flag.AddComponent<PhotonView>().viewID = team == Team.Red ? 2 : 3;
		Box(flag, new Vector3(2, 3, 2), true);
		FlagManager flagManager = flag.AddComponent<FlagManager>();
		flagManager.flagTeam = team;
		flagManager.isCarriable = true;
		flagManager.returnTime = 10f;
		flagManager.skin = skin;
		flagManager.BigFlag = Obj("BigFlag", flag);
		flagManager.SmallFlag = Obj("SmallFlag", flag);
		// The flag starts showing only its big model; the small one starts hidden.
		flagManager.SmallFlag.SetActive(false);
		return flag;
	}

	// ---------------------------------------------------------------- customize
	static void BuildCustomize()
	{
		// The camera is a separate root and is active at once.
		GameObject cam = Obj("Main Camera", null, 0, 1, -10);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();

		GameObject customize = Obj("Customize", null);
		// Customize stays inactive until CustomizeManager's fields are set, so its Awake sees
		// them.
		customize.SetActive(false);
		GameObject swat = Obj("SWAT", customize);
		CustomizeManager manager = customize.AddComponent<CustomizeManager>();
		manager.editIcon = Tex("Edit");
		manager.flags = Tex("Flags");
		manager.skin = new GUISkin();
		manager.swat = swat;
		// One outfit material per entry of Strings.PKeyOutfits.
		manager.outfits = Mats("Outfit", Strings.PKeyOutfits.Length);
		manager.meshRenderer = Body(swat, "Body", manager.outfits[0]);
		manager.swatLight = Obj("Light", customize).AddComponent<Light>();
		manager.logo = Tex("Logo");
		manager.musicAS = customize.AddComponent<AudioSource>();
		// Without a service path no Ads object is created at all.
		if (AdServicePath != null)
		{
			GameObject ads = Obj("Ads", customize);
			AdNetAds adNetAds = ads.AddComponent<AdNetAds>();
			adNetAds.appName = "game";
			adNetAds.adPosition = AdNetAds.AdPositions.BOTTOM;
			adNetAds.servicePath = AdServicePath;
		}
		customize.SetActive(true);
	}
}
