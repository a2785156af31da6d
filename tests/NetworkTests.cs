/*
 * Exercises the multiplayer side of the level through a simulated Photon host. Scenes start as
 * master or as client, and remote players are added and spawned. RPCs are delivered as if from a
 * given sender and view, and every outgoing RPC is recorded in PhotonHost.Sent for inspection.
 * Time moves only through Host.Run (seconds) and Host.Step (frames), so each timed assertion
 * depends on those amounts. Some tests chain several scene starts, such as replaying one client's
 * recorded answer on a fresh client. Every test ends by requiring that Host.Exceptions stayed
 * empty.
 */
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

// Death and respawn, joining, master switch, remote players, ping meter, game log, first aid kit.
public class NetworkTests
{
	/// <summary>
	/// View id of the local player's avatar. It follows PUN's numbering of owner id times 1000 plus
	/// a counter, just as 2001 below is Bob's avatar.
	/// </summary>
	const int MyView = 1001;

	/// <summary>
	/// Picks the newest recorded RPC with that method name, or the default when none was sent. The
	/// tests check that case with Assert.Null.
	/// </summary>
	static SentRpc LastSent(string method) { return PhotonHost.Sent.LastOrDefault(s => s.Method == method); }

	/// <summary>
	/// A 150-point hit from player 2 kills the local player. Respawn comes after about 5 s (5.1 s
	/// is run) at 100 hit points, and invulnerability lasts about 3 more seconds (3.1 s is run).
	/// </summary>
	[Fact]
	public void DeathGivesTheKillAndRespawnsInvulnerable()
	{
		Scenes.Start("deathmatch");
		PhotonHost.AddPlayer(2, "Bob");
		Host.Run(1f);
		PhotonHost.Deliver(2, MyView, "ReceiveDamageFromPlayerRPC", 150f, 2, (byte)Team.None, "Head", Vector3.forward, 10);
		Host.Step();
		Assert.Equal(PlayerState.Dead, LevelManager.instance.playerState);
		Assert.True(Host.Drew("YOU ARE DEAD"));
		Assert.Equal(1, PlayerManager.GetMySelf.deaths);
		Assert.False(PlayerManager.GetMySelf.alive);
		// The score RPC goes only to the killer, player 2, and carries the kill count 1 as its
		// second argument.
		SentRpc score = LastSent("ScoreUpdate");
		Assert.Equal(2, score.TargetPlayer);
		Assert.Equal(1, score.Args[1]);
		// Feeding the recorded arguments back in shows that the receiving side credits player 1's
		// kill count.
		PhotonHost.Deliver(2, 1, "ScoreUpdate", score.Args);	// as the killer's client takes it
		Assert.Equal(1, PlayerManager.GetKillCount(1));
		Host.Run(5.1f);
		Assert.Equal(PlayerState.Invulnerable, LevelManager.instance.playerState);
		Assert.Equal(100f, FPSPlayer.me.hitPoints);
		Assert.True(PlayerManager.GetMySelf.alive);
		// After respawn the avatar is shown to others again, with a first argument of true.
		Assert.Equal(true, LastSent("ToggleBody").Args[0]);
		Host.Run(3.1f);
		Assert.Equal(PlayerState.Alive, LevelManager.instance.playerState);
		Assert.Empty(Host.Exceptions);
	}

	// The master's answer to a joining player is replayed on a fresh client 2.
	[Fact]
	public void JoiningClientTakesTheMastersStateAndPlaysTheSamePhase()
	{
		// The first half plays the master. Twenty seconds take the round into PlayingWave, the
		// kill count is set, and then everything the master sends to player 2 in reply to SyncTime
		// is recorded.
		Scenes.Start("deathmatch");
		PlayerPrefs.SetInt("SelectedOutfit", 4);
		PhotonHost.AddPlayer(2, "Bob");
		Host.Run(20f);
		PlayerManager.SetKillCount(1, 3);
		PhotonHost.Sent.Clear();
		PhotonHost.Deliver(2, 1, "SyncTime", 2);
		SentRpc[] answer = PhotonHost.Sent.Where(r => r.TargetPlayer == 2).ToArray();
		// Recorded so the client's copied timer can be checked to within 0.1 s of the master's.
		float remaining = LevelManager.instance.stateRemainingTime;

		// The scene restarts as client 2 with player 1 as master, and Ann is player 1's avatar.
		Scenes.Start("deathmatch", localId: 2, masterId: 1);
		NetworkSWAT ann = PhotonHost.Spawn("Player", 1, Vector3.zero, Quaternion.identity).GetComponent<NetworkSWAT>();
		Host.Run(1f);
		// Until the master's answer arrives, the client shows the waiting text and sends SyncTime
		// to player 1 only.
		Assert.True(Host.Drew("GETTING INFO..."));
		Assert.Equal(1, LastSent("SyncTime").TargetPlayer);
		PhotonHost.Sent.Clear();
		// The recorded answer is replayed as if it came from player 1 on view 1. One step is
		// enough for the client to take over the level state, the timer, the kill counts and Ann's
		// outfit, and to send its own outfit property.
		foreach (SentRpc r in answer)
			PhotonHost.Deliver(1, 1, r.Method, r.Args);
		Host.Step();
		Assert.Contains(PhotonHost.Sent, r => r.Method == "SyncPlayerProperty" && (int)r.Args[1] == (int)PlayerParams.outfit);
		Assert.Equal(LevelState.PlayingWave, LevelManager.instance.levelState);
		Assert.InRange(LevelManager.instance.stateRemainingTime, remaining - 0.1f, remaining);
		Assert.False(Host.Drew("GETTING INFO..."));
		Assert.Equal(3, PlayerManager.GetKillCount(1));
		Assert.Equal("Outfit4", ann.meshRenderers[0].material.name.Replace(" (Instance)", ""));
		// Properties of a player whose avatar has not spawned yet wait for it.
		PhotonHost.AddPlayer(3, "Carl");
		// The properties of player 3 arrive before Carl's avatar exists. When the avatar spawns it
		// still takes outfit 5.
		PhotonHost.Deliver(1, 1, "SyncPlayerProperties", new ExitGames.Client.Photon.Hashtable { { PlayerParams.ID, 3 }, { PlayerParams.outfit, 5 } });
		Host.Step();
		NetworkSWAT carl = PhotonHost.Spawn("Player", 3, Vector3.one, Quaternion.identity).GetComponent<NetworkSWAT>();
		Assert.Equal("Outfit5", carl.meshRenderers[0].material.name.Replace(" (Instance)", ""));
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Starts a mode as master with Bob (player 2) spawned 10 units ahead, then lets one second
	/// pass so the avatar is set up.
	/// </summary>
	static NetworkSWAT SpawnBob(string mode = "deathmatch")
	{
		Scenes.Start(mode);
		PhotonHost.AddPlayer(2, "Bob");
		GameObject bob = PhotonHost.Spawn("Player", 2, new Vector3(0, 0, 10), Quaternion.identity);
		Host.Run(1f);
		return bob.GetComponent<NetworkSWAT>();
	}

	/// <summary>
	/// Feeds one serialized update into Bob's view 2001. Only the fire, reload, weapon and health
	/// values vary in these tests.
	/// </summary>
	static void StreamBob(Vector3 pos, bool fire, bool reload, int weapon, float health = 100f)
	{
		PhotonHost.Stream(2001, pos, Quaternion.identity, 0.2f, 1, 0f, 1f, fire, reload, false, weapon, health, false);
	}

	[Fact]
	public void RemotePlayerFollowsItsStreamAndDiesAsARagdoll()
	{
		// What this client's own avatar writes is what Bob's avatar reads.
		NetworkSWAT bob = SpawnBob();
		LevelManager.instance.playerWeapons.CurrentWeaponBehaviorComponent.shooting = true;
		FPSPlayer.me.GetComponent<Ironsights>().reloading = true;
		FPSPlayer.me.transform.position = new Vector3(1, 1.2f, 11);
		// The local avatar's own serialized output is streamed into Bob's view. Thirty frames pass
		// between the two writes so Bob's position can settle near the written one.
		PhotonHost.Stream(2001, PhotonHost.Write(MyView));
		Host.Step(30);
		PhotonHost.Stream(2001, PhotonHost.Write(MyView));
		Host.Step();
		Transform swat = bob.transform.FindChild("SWAT");
		// The local avatar stood at y 1.2, but Bob's body is expected near y 0 at the same x and
		// z.
		Assert.InRange(Vector3.Distance(bob.transform.position, new Vector3(1, 0, 11)), 0f, 0.2f);
		Assert.True(swat.GetComponent<Animator>().GetBool(SWATAnimStates.rifle_fire));
		Assert.True(bob.weaponList[7].activeSelf);
		Assert.False(bob.weaponList[0].activeSelf);
		Assert.Equal("Fire7", bob.fireAS.clip.name);
		Assert.True(bob.fireAS.isPlaying);
		Assert.True(bob.reloadAS.isPlaying);
		// In deathmatch every other player is an enemy, so the name tag is red at 0.7 alpha.
		Assert.Equal(new Color(1f, 0f, 0f, 0.7f), swat.GetComponentInChildren<TextMesh>().GetComponent<Renderer>().material.color);
		// Hitting Bob with a headshot sends the damage RPC to Bob's owner, and the hit spawns a
		// particle effect and a slow-motion camera. A chest hit in a later test creates no
		// slow-motion camera.
		bob.ReceiveDamageFromPlayer(new PlayerCollisionInfo { damage = 30f, playerID = 1, limb = "mixamorig:Head", direction = Vector3.forward, force = 5, hitPoint = new Vector3(1, 2, 11), hitNormal = Vector3.back, hitAreaName = "BodyPartHead" });
		Host.Step();
		Assert.Equal(2, LastSent("ReceiveDamageFromPlayerRPC").TargetPlayer);
		Assert.NotNull(Object.FindObjectOfType<ParticleSystem>());
		Assert.NotNull(Object.FindObjectOfType<SlowMotionCamera>());
		// KillSelf's fourth and fifth arguments set the ragdoll's outfit (4) and its flag texture
		// offset (7), and Bob's avatar is hidden.
		PhotonHost.Deliver(2, 2001, "KillSelf", "mixamorig:Head", Vector3.forward, 5, 4, 7);
		Host.Step();
		CreateRagdoll ragdoll = Object.FindObjectOfType<CreateRagdoll>();
		Assert.Equal("Outfit4", ragdoll.meshRenderers[0].material.name.Replace(" (Instance)", ""));
		Assert.Equal(Utility.GetFlagOffset(7), ragdoll.meshRenderers[0].materials[1].GetTextureOffset("_MainTex"));
		Assert.False(bob.gameObject.activeSelf);
		// ToggleBody with true shows the avatar again.
		PhotonHost.Deliver(2, 2001, "ToggleBody", true, new Vector3(5, 0, 5));
		Host.Step();
		Assert.True(bob.gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Player 1's ping property must be sent, and Ping2 must be drawn.
	/// </summary>
	[Fact]
	public void PingMeterShowsTheAveragedPingAndStoresIt()
	{
		Scenes.Start("deathmatch");
		Host.Run(1f);
		PhotonHost.Ping = 250;
		Host.Run(10f);
		Assert.True(Host.Drew("Ping2"));
		// The stored ping moves toward the host's ping only slowly: it is 45–50 after ten seconds
		// and 200–250 after twenty, at a ping of 250.
		Assert.InRange(PlayerManager.GetMySelf.ping, 45f, 50f);
		Host.Run(10f);
		Assert.InRange(PlayerManager.GetMySelf.ping, 200f, 250f);
		SentRpc sent = LastSent("SyncPlayerProperty");
		Assert.Equal((int)PlayerParams.ping, sent.Args[1]);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Lines from SendGameLog and from the network appear in arrival order. Every two seconds the
	/// oldest line goes, and after Escape none is drawn.
	/// </summary>
	[Fact]
	public void GameLogShowsLinesAndDropsOneEveryTwoSeconds()
	{
		Scenes.Start("deathmatch");
		Host.Run(1f);
		NetworkManager.me.SendGameLog("Ann scored");
		PhotonHost.Deliver(2, 1, "ReceiveGameLog", "Bob joined");
		Host.Step();
		Assert.True(Host.Drew("Ann scored\nBob joined"));
		// A local log line is also broadcast as ReceiveGameLog.
		Assert.Equal("Ann scored", LastSent("ReceiveGameLog").Args[0]);
		Host.Run(2.1f);
		Assert.False(Host.Drew("Ann scored"));
		Assert.True(Host.Drew("Bob joined"));
		Host.PressKey(KeyCode.Escape);
		Host.Step(2);
		Assert.False(Host.Drew("Bob joined"));
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// A kit spawned on the master's own position heals by 20 (50 to 70) within two frames and then
	/// destroys itself.
	/// </summary>
	[Fact]
	public void FirstAidKitHealsThroughTheMasterAndGoes()
	{
		Scenes.Start("deathmatch");
		Host.Run(1f);
		FPSPlayer.me.hitPoints = 50f;
		GameObject kit = PhotonNetwork.Instantiate("FirstAidKit", FPSPlayer.me.transform.position, Quaternion.identity, 0);
		Host.Step(2);
		Assert.Equal(70f, FPSPlayer.me.hitPoints);
		Assert.True(kit == null);
		Assert.Empty(Host.Exceptions);
	}

	// Client 2 in a room whose master is player 1, player 3 there too, the master's state arrived.
	static void JoinAsTwo()
	{
		Scenes.Start("deathmatch", localId: 2, masterId: 1);
		PhotonHost.Spawn("Player", 1, Vector3.zero, Quaternion.identity);
		Host.Run(1f);
		PhotonHost.AddPlayer(3, "Carl");
		PhotonHost.Spawn("Player", 3, Vector3.one, Quaternion.identity);
		// The timer is set to 100 s here. MasterLeavingHandsOverToTheFirstFreePlayer depends on
		// this to expect the round to end within 101 s.
		PhotonHost.Deliver(1, 1, "SyncRoomProperty", (int)RoomParams.StateRemainingTime, 100f);
		PhotonHost.Deliver(1, 1, "SyncRoomProperty", (int)RoomParams.LevelState, (int)LevelState.PlayingWave);
		Host.Step();
	}

	/// <summary>
	/// With player 1 gone, player 2 takes the master role, shows the notice, announces itself and
	/// resends all player and room properties.
	/// </summary>
	[Fact]
	public void MasterDisconnectingDuringAWaveMakesMeMaster()
	{
		JoinAsTwo();
		PhotonHost.Sent.Clear();
		PhotonHost.RemovePlayer(1);
		Host.Step();
		Assert.Equal(2, LevelManager.instance.master);
		Assert.True(Host.Drew("You are new Master Player"));
		Assert.Equal(2, LastSent("IamNewMaster").Args[0]);
		Assert.NotNull(LastSent("SyncPlayerProperties"));
		Assert.NotNull(LastSent("SyncAllRoomProperties"));
		Assert.Empty(Host.Exceptions);
	}

	// ---------------------------------------------------------------- rules

	// Every mode revives its dead player; the ragdoll the others get wears the mode's outfit.
	[Theory]
	[InlineData("teamdeathmatch", Team.Red, 9)]
	[InlineData("capturetheflag", Team.Blue, 1)]
	[InlineData("hostagerescue", Team.Red, 9)]
	[InlineData("zombieinfection", Team.Red, 11)]
	public void EachModeRevivesAndSendsTheRagdollOutfit(string mode, Team team, int outfit)
	{
		Scenes.Start(mode);
		PlayerPrefs.SetInt("SelectedOutfit", 6);
		PhotonHost.AddPlayer(2, "Bob");
		Host.Run(1f);
		PlayerManager.SetTeam(1, team);
		PhotonHost.Deliver(2, MyView, "ReceiveDamageFromPlayerRPC", 150f, 2, (byte)Team.None, "Head", Vector3.forward, 10);
		Host.Step();
		// The outfit is KillSelf's fourth argument, as in the ragdoll test above.
		Assert.Equal(outfit, LastSent("KillSelf").Args[3]);
		Assert.True(Host.Drew("RESPAWN IN 5"));
		Host.Run(5.1f);
		Assert.Equal(PlayerState.Invulnerable, LevelManager.instance.playerState);
		// During invulnerability the player's stored invulnerability flag is true, and once Alive
		// it is cleared.
		Assert.True(PlayerManager.GetInvulnerabality(1));
		Host.Run(3.1f);
		Assert.Equal(PlayerState.Alive, LevelManager.instance.playerState);
		Assert.False(PlayerManager.GetInvulnerabality(1));
		Assert.Empty(Host.Exceptions);
	}

	// A respawned player shows a countdown to the others and cannot be hit until he says so; a dead one neither.
	[Fact]
	public void InvulnerableOrDeadRemotePlayerTakesNoDamage()
	{
		// While Bob's invulnerability flag is set, his tag shows the countdown prefix and hits
		// send nothing. Three seconds later the plain name returns.
		NetworkSWAT bob = SpawnBob();
		StreamBob(bob.transform.position, false, false, 1);
		PhotonHost.Deliver(2, 1, "SyncPlayerProperty", 2, (int)PlayerParams.isInvulneranble, true);
		Host.Step(2);
		TextMesh tag = bob.GetComponentInChildren<TextMesh>();
		Assert.Equal("[2]  Bob", tag.text);
		PlayerCollisionInfo hit = new PlayerCollisionInfo { damage = 30f, playerID = 1, limb = "mixamorig:Spine1", hitAreaName = "BodyPartChest" };
		bob.ReceiveDamageFromPlayer(hit);
		Assert.Null(LastSent("ReceiveDamageFromPlayerRPC"));
		Host.Run(3f);
		Assert.Equal("Bob", tag.text);
		PhotonHost.Deliver(2, 1, "SyncPlayerProperty", 2, (int)PlayerParams.isInvulneranble, false);
		// Once the flag is cleared the same chest hit is sent, but unlike a headshot it creates no
		// slow-motion camera.
		bob.ReceiveDamageFromPlayer(hit);
		Assert.NotNull(LastSent("ReceiveDamageFromPlayerRPC"));
		Assert.Null(Object.FindObjectOfType<SlowMotionCamera>());
		PhotonHost.Sent.Clear();
		// Streaming health 0 marks Bob dead, and a hit on him then sends no damage.
		StreamBob(bob.transform.position, false, false, 1, 0f);
		bob.ReceiveDamageFromPlayer(hit);
		Assert.Null(LastSent("ReceiveDamageFromPlayerRPC"));
		Assert.Empty(Host.Exceptions);
	}

	// Name tags: red for enemies, green for team-mates.
	[Theory]
	[InlineData("teamdeathmatch", Team.Red, false)]
	[InlineData("teamdeathmatch", Team.Blue, true)]
	public void NameTagColourFollowsTheTeams(string mode, Team bobsTeam, bool red)
	{
		// Both cases run in team deathmatch, so the local player is always set to Red. Bob on Red
		// is a team-mate with a green tag, and Bob on Blue is an enemy with a red tag.
		NetworkSWAT bob = SpawnBob(mode);
		PlayerManager.SetTeam(1, mode == "deathmatch" ? Team.None : Team.Red);
		PhotonHost.Deliver(2, 1, "SyncPlayerProperty", 2, (int)PlayerParams.team, (int)bobsTeam);
		Host.Step();
		Color colour = bob.GetComponentInChildren<TextMesh>().GetComponent<Renderer>().material.color;
		Assert.Equal(red ? new Color(1f, 0f, 0f, 0.7f) : new Color(0f, 0.9f, 0f, 0.7f), colour);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Each raw ping maps to one icon texture within two seconds: 150 gives Ping3, 350 gives Ping1
	/// and 450 gives Ping0.
	/// </summary>
	[Theory]
	[InlineData(150, "Ping3")]
	[InlineData(350, "Ping1")]
	[InlineData(450, "Ping0")]
	public void PingBandPicksTheTexture(int ping, string texture)
	{
		Scenes.Start("deathmatch");
		PhotonHost.Ping = ping;
		Host.Run(2f);
		Assert.True(Host.Drew(texture));
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Opening the shop, or an EndGame from player 2, hides an existing log line within two frames.
	/// </summary>
	[Theory]
	[InlineData("shop")]
	[InlineData("end")]
	public void GameLogHidesInTheShopAndAtTheEnd(string screen)
	{
		Scenes.Start("deathmatch");
		Host.Run(1f);
		NetworkManager.me.SendGameLog("Ann scored");
		if (screen == "shop")
			EasyButton.Down("ShopButton");
		else
			PhotonHost.Deliver(2, 1, "EndGame", (byte)Team.None, 1);
		Host.Step(2);
		Assert.False(Host.Drew("Ann scored"));
		Assert.Empty(Host.Exceptions);
	}

	// A client asks the master once for the kit; the kit only times out on the master.
	[Fact]
	public void FirstAidKitOnAClientAsksTheMasterAndWaits()
	{
		JoinAsTwo();
		FPSPlayer.me.hitPoints = 50f;
		GameObject kit = PhotonHost.Spawn("FirstAidKit", 1, FPSPlayer.me.transform.position, Quaternion.identity);
		Host.Step(2);
		// Over two frames on the kit, the client asks only once and asks only the master. The heal
		// arrives as IncreaseHealth from the master.
		Assert.Equal(1, PhotonHost.Sent.Count(r => r.Method == "CollectFirstAidKit"));
		Assert.Equal(1, LastSent("CollectFirstAidKit").TargetPlayer);
		PhotonHost.Deliver(1, 1, "IncreaseHealth");
		Assert.Equal(70f, FPSPlayer.me.hitPoints);
		Host.Run(16f);
		// Sixteen seconds exceed the master's 15 s timeout, but the client's kit remains.
		Assert.True(kit != null);
		Assert.Empty(Host.Exceptions);
	}

	// The new master re-creates the kit as its own; on the master it vanishes after 15 s.
	[Fact]
	public void NewMasterTakesTheFirstAidKitOver()
	{
		JoinAsTwo();
		GameObject kit = PhotonHost.Spawn("FirstAidKit", 1, new Vector3(100, 0, 100), Quaternion.identity);
		PhotonHost.RemovePlayer(1);
		Host.Step();
		// After player 1 leaves, its kit is replaced by exactly one kit owned by player 2 at the
		// same position. That kit is still there after 14.5 s and gone after 15.1 s.
		FirstAidKitManager taken = Object.FindObjectsOfType<FirstAidKitManager>().Single();
		Assert.True(kit == null);
		Assert.Equal(2, taken.GetComponent<PhotonView>().ownerId);
		Assert.Equal(new Vector3(100, 0, 100), taken.transform.position);
		Host.Run(14.5f);
		Assert.True(taken != null);
		Host.Run(0.6f);
		Assert.True(taken == null);
		Assert.Empty(Host.Exceptions);
	}

	// The master leaving through the menu marks itself busy and hands over. Only the free player with the
	// lowest id claims, whatever order each client registered the avatars in, and the round still ends.
	[Fact]
	public void MasterLeavingHandsOverToTheFirstFreePlayer()
	{
		Scenes.Start("deathmatch");
		PhotonHost.AddPlayer(2, "Bob");
		Host.Run(1f);
		LevelManager.instance.GoBackToMenu();
		// The busy property must be sent, and sent before TransferMaster. The InRange lower bound
		// of 0 also fails when busy was never sent.
		int busyIndex = PhotonHost.Sent.FindIndex(r => r.Method == "SyncPlayerProperty" && (int)r.Args[1] == (int)PlayerParams.busy);
		Assert.InRange(busyIndex, 0, PhotonHost.Sent.FindIndex(r => r.Method == "TransferMaster"));
		Assert.Equal(1, PhotonHost.RoomsLeft);

		// As player 3, Bob's avatar is spawned before the master's, so registration order differs
		// from id order. Player 3 must not claim, because Bob (2) is the lowest free id.
		Scenes.Start("deathmatch", localId: 3, masterId: 1);
		PhotonHost.AddPlayer(2, "Bob");
		Host.Step();
		PhotonHost.Spawn("Player", 2, Vector3.one, Quaternion.identity);
		PhotonHost.Spawn("Player", 1, Vector3.zero, Quaternion.identity);
		Host.Step();
		PhotonHost.Deliver(1, 1, "SyncPlayerProperty", 1, (int)PlayerParams.busy, true);
		PhotonHost.Deliver(1, 1, "TransferMaster");
		Assert.Null(LastSent("IamNewMaster"));
		PhotonHost.Deliver(2, 1, "IamNewMaster", 2);
		Host.Step();
		Assert.Equal(2, LevelManager.instance.master);
		Assert.True(Host.Drew("Master switched to faster one, Bob"));

		// As player 2 the lowest free player claims at once. With frames of 0.25 s, 101 s outlast
		// the 100 s timer set by JoinAsTwo, so the round ends and EndGame is sent.
		JoinAsTwo();
		PhotonHost.Deliver(1, 1, "SyncPlayerProperty", 1, (int)PlayerParams.busy, true);
		PhotonHost.Deliver(1, 1, "TransferMaster");
		Assert.Equal(2, LevelManager.instance.master);
		Assert.Equal(2, LastSent("IamNewMaster").Args[0]);
		Host.FrameTime = 0.25f;
		Host.Run(101f);
		Assert.Equal(LevelState.End, LevelManager.instance.levelState);
		Assert.NotNull(LastSent("EndGame"));
		Assert.Empty(Host.Exceptions);
	}
}
