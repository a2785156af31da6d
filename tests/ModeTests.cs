/*
 * Plays each game mode's rounds through the host and Photon fakes, with the local client as player
 * 1 and Cid sometimes added as player 3. Each test starts a scene, sets kills or teams, advances
 * time with Fast or Host.Step, moves players by setting positions, and then checks the level
 * state, coins, Photon messages sent and texts drawn. Bob acts only through his avatar stream and
 * messages delivered as if from him, and every test requires that no exception was recorded.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The multiplayer rounds of each game mode, the local client as Photon's master, a remote "Bob".
public class ModeTests
{
	static LevelManager Level => LevelManager.instance;
	static Transform Me => FPSPlayer.me.transform;

	// Starts the mode with Bob (id 2) in the room before the first frame, so his team is known when the
	// local player (id 1) picks his own.
	static void Begin(string mode, Team bobTeam = Team.None)
	{
		Scenes.Start(mode);
		PhotonHost.AddPlayer(2, "Bob");
		PhotonHost.Spawn("Player", 2, new Vector3(5, 0, 5), Quaternion.identity);
		if (bobTeam != Team.None)
			PhotonHost.Deliver(2, 1, "SyncPlayerProperty", 2, (int)PlayerParams.team, (int)bobTeam);
		Bob(new Vector3(5, 0, 5), 100f);
		Host.Step();
	}

	// Bob's avatar stream: position and hit points.
	static void Bob(Vector3 position, float hitPoints)
	{
		// A stream with zero hit points is how the tests kill Bob.
		PhotonHost.Stream(2001, position, Quaternion.identity, 0f, 0, 0f, 0f, false, false, false, 1, hitPoints, false);
	}

	static void Fast(float seconds)
	{
		// Host.Run covers the span in quarter-second frames; the frame time then returns to 1/60 s
		// and one more step runs at it.
		Host.FrameTime = 0.25f;
		Host.Run(seconds);
		Host.FrameTime = 1f / 60f;
		Host.Step();
	}

	static bool SentTo(int player, string method, float value)
	{
		// Method and player are checked before the cast, so only a matching message needs a boxed
		// float as its first argument.
		return PhotonHost.Sent.Any(s => s.Method == method && s.TargetPlayer == player && (float)s.Args[0] == value);
	}

	/// <summary>
	/// Throws if no item with exactly this text was drawn.
	/// </summary>
	static float X(string text) => Host.Drawn.First(d => d.Text == text).Rect.x;

	[Fact]
	public void DeathmatchRoundEndsWithTheTopKillerWinning()
	{
		Begin("deathmatch");
		PlayerManager.SetKillCount(2, 3);
		PlayerManager.SetKillCount(1, 1);
		// Bob leads three kills to one. Warm-up is still on after 14 s and over by 16 s, leaving
		// 470 to 480 s, so the next 480 s end the round.
		Fast(14f);
		Assert.Equal(LevelState.WarmUp, Level.levelState);
		Fast(2f);
		Assert.Equal(LevelState.PlayingWave, Level.levelState);
		Assert.InRange(Level.stateRemainingTime, 470f, 480f);
		Fast(480f);
		Assert.Equal(LevelState.End, Level.levelState);
		// Bob's win pays him a 400 ScoreUpdate; OK closes the result, and MAIN MENU leaves the
		// room once and loads the menu.
		Assert.True(SentTo(2, "ScoreUpdate", 400f));
		Assert.True(Host.Drew("Bob WINS"));
		Host.Click("OK");
		Host.Step(2);
		Assert.False(Host.Drew("Bob WINS"));
		Host.Click("MAIN MENU");
		Host.Step();
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Equal(1, PhotonHost.RoomsLeft);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void CaptureTheFlagCarryingTheEnemyFlagHomeWins()
	{
		Begin("capturetheflag", Team.Red);
		Fast(16f);
		// Bob is Red, so the local player is Blue: standing at the red flag's home takes it, and
		// reaching z = -40 scores it for 200 coins and one Blue win, with the red flag sent home.
		Me.position = new Vector3(0, 1, 40);
		Host.Step(2);
		Assert.True(Host.Drew("picked up the"));
		Assert.True(Host.Drew("Take the flag next to yours!"));
		Me.position = new Vector3(0, 1, -40);
		Host.Step(2);
		Assert.Equal(200, Level.coins);
		Assert.Equal(1, Level.winsBlue);
		Assert.Equal(Team.Blue, Level.winningTeam);
		Assert.True(Host.Drew("BLUE</color> TEAM WINS"));
		Assert.Equal(new Vector3(0, 0, 40), FlagManager.RedFlag.transform.position);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void HostageFollowsItsRescuerIntoTheRescueZone()
	{
		Begin("hostagerescue", Team.Red);
		Fast(16f);
		Transform hostage = HostageManager.me.transform;
		Me.position = hostage.position + Vector3.up;
		Host.Step(2);
		Assert.True(Host.Drew("picked up the hostage"));
		float nearest = hostage.position.z;
		// Each pass moves the player up to 3 units toward z = -45 and runs one second; nearest
		// records how far the hostage followed.
		for (int i = 0; i < 40 && Level.levelState != LevelState.End; i++)
		{
			nearest = Mathf.Min(nearest, hostage.position.z);
			Me.position = Vector3.MoveTowards(Me.position, new Vector3(0, 1, -45), 3f);
			Host.Run(1f);
		}
		Assert.True(nearest < -30f);
		Assert.Equal(350, Level.coins);
		Assert.Equal(Team.Blue, Level.winningTeam);
		Assert.True(Host.Drew("RESCUE TEAM</color> WINS"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ZombieInfectionHitSoldierTurnsInfected()
	{
		Begin("zombieinfection", Team.Red);
		Assert.Equal(Team.Blue, PlayerManager.GetTeam(1));
		Fast(16f);
		// A 10-point head shot from Red Bob turns the only soldier Red, pays Bob 50 and ends the
		// round.
		PhotonHost.Deliver(2, 1001, "ReceiveDamageFromPlayerRPC", 10f, 2, (byte)Team.Red, "Head", Vector3.forward, 10);
		Host.Step();
		Assert.Equal(Team.Red, PlayerManager.GetTeam(1));
		Assert.True(SentTo(2, "ScoreUpdate", 50f));
		Assert.Equal(0, Level.playerWeapons.currentWeapon);
		Assert.Equal(LevelState.End, Level.levelState);
		Assert.True(Host.Drew("INFECTEDS</color> WIN"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void PauseShowsScoreboardByKillsResumesAndLeaves()
	{
		Begin("deathmatch");
		PhotonHost.AddPlayer(3, "Cid");
		PhotonHost.Spawn("Player", 3, new Vector3(8, 0, 5), Quaternion.identity);
		PlayerManager.SetKillCount(2, 1);
		PlayerManager.SetKillCount(1, 2);
		PlayerManager.SetKillCount(3, 5);
		Host.PressKey(KeyCode.Escape);
		Host.Step(2);
		string[] names = { "Bob", "Cid", "Player 1" };
		// Names must appear in descending kill order: Cid 5, Player 1 2, Bob 1.
		Assert.Equal(new[] { "Cid", "Player 1", "Bob" }, Host.Drawn.Where(d => names.Contains(d.Text)).Select(d => d.Text));
		Host.Click("RESUME");
		Host.Step(2);
		Assert.False(Level.isPaused);
		Assert.False(Host.Drew("RESUME"));
		Host.PressKey(KeyCode.Escape);
		Host.Step(2);
		Host.Click("LEAVE GAME");
		Host.Step();
		Assert.Contains(PhotonHost.Sent, s => s.Method == "TransferMaster");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
	}

	// Each team header, drawn right after its title, shows the team's total kills.
	[Theory]
	[InlineData("teamdeathmatch", "BLUE", "RED")]
	[InlineData("zombieinfection", "SOLDIERS", "INFECTED")]
	public void ScoreboardTeamHeadersShowTheTeamsKills(string mode, string blue, string red)
	{
		Begin(mode, Team.Red);
		PhotonHost.AddPlayer(3, "Cid");
		PhotonHost.Spawn("Player", 3, new Vector3(8, 0, 5), Quaternion.identity);
		PlayerManager.SetTeam(3, Team.Red);
		PlayerManager.SetKillCount(1, 2);
		PlayerManager.SetKillCount(2, 3);
		PlayerManager.SetKillCount(3, 4);
		Host.PressKey(KeyCode.Escape);
		Host.Step(2);
		// The text drawn right after a team title is its total; with Bob and Cid on Red that is 3
		// + 4 = 7, and Blue has the local player's 2.
		string Header(string title) => Host.Drawn.SkipWhile(d => d.Text != title).ElementAt(1).Text;
		Assert.Equal("2", Header(blue));
		Assert.Equal("7", Header(red));
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(3, 1, Team.Blue, 400, "BLUE</color> TEAM WINS")]
	[InlineData(2, 2, Team.None, 0, "IT'S A DRAW")]
	public void TeamDeathmatchWinnerTeamGetsTheBonus(int myKills, int bobKills, Team winner, int coins, string label)
	{
		Begin("teamdeathmatch", Team.Red);
		Assert.Equal(Team.Blue, PlayerManager.GetTeam(1));
		PlayerManager.SetKillCount(1, myKills);
		PhotonHost.Deliver(2, 1, "SyncPlayerProperty", 2, (int)PlayerParams.kills, bobKills);
		// 3 to 1 gives Blue the round and 400 coins, 2 to 2 a draw and nothing, and Bob never gets
		// the 400 bonus.
		Fast(500f);
		Assert.Equal(winner, Level.winningTeam);
		Assert.Equal(coins, Level.coins);
		Assert.False(SentTo(2, "ScoreUpdate", 400f));
		Assert.True(Host.Drew(label));
		Assert.True(X("Bob") > X("Player 1"));
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData("capturetheflag", Team.None, "IT'S A DRAW")]
	[InlineData("hostagerescue", Team.Red, "KIDNAPPERS</color> WIN")]
	[InlineData("zombieinfection", Team.Blue, "SOLDIERS</color> WIN")]
	public void TimeOutEndsTheRound(string mode, Team winner, string label)
	{
		Begin(mode, Team.Red);
		// The round still runs at 614 s and is over at 616 s; EndGame carries the winner as a
		// byte.
		Fast(614f);
		Assert.Equal(LevelState.PlayingWave, Level.levelState);
		Fast(2f);
		Assert.Equal(LevelState.End, Level.levelState);
		Assert.Equal(winner, Level.winningTeam);
		Assert.Contains(PhotonHost.Sent, s => s.Method == "EndGame" && (byte)s.Args[0] == (byte)winner);
		Assert.True(Host.Drew(label));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void FlagCarrierDeathDropsItAndItsOwnTeamReturnsIt()
	{
		Begin("capturetheflag", Team.Red);
		Fast(16f);
		Transform blue = FlagManager.BlueFlag.transform;
		// Streaming Bob onto the blue flag makes him its carrier; the zero-hit-point stream then
		// drops it away from home.
		Bob(blue.position, 100f);
		Host.Step(2);
		Assert.Equal(FlagManager.BlueFlag.carryingPlayer, PlayerManager.GetPlayer(2).networkSWAT);
		Assert.True(Host.Drew("Warning! Enemy team has your flag!"));
		Bob(new Vector3(0, 0, -20), 0f);
		Host.Step();
		Assert.Null(FlagManager.BlueFlag.carryingPlayer);
		Assert.True(Host.Drew("dropped the"));
		Assert.NotEqual(new Vector3(0, 0, -40), blue.position);
		// The local player is Blue, so touching his own dropped flag returns it home for 50 coins.
		Me.position = blue.position;
		Host.Step(2);
		Assert.True(Host.Drew("returned the"));
		Assert.Equal(50, Level.coins);
		Assert.Equal(new Vector3(0, 0, -40), blue.position);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DroppedFlagGoesHomeAfterReturnTimeUnlessTakenAgain(bool takenAgain)
	{
		Begin("capturetheflag", Team.Red);
		Fast(16f);
		Transform red = FlagManager.RedFlag.transform;
		Me.position = new Vector3(0, 1, 40);
		Host.Step(2);
		// The local carrier dies and drops the red flag; six seconds later he is invulnerable
		// again.
		FPSPlayer.me.hitPoints = 0f;
		Host.Step(2);
		Assert.Null(FlagManager.RedFlag.carryingPlayer);
		Fast(6f);
		Assert.Equal(PlayerState.Invulnerable, Level.playerState);
		// Retaking the flag and walking to z = 10 keeps it with the player; otherwise it is home
		// after six more seconds.
		if (takenAgain)
		{
			Me.position = new Vector3(0, 1, 40);
			Host.Step(2);
			Me.position = new Vector3(0, 1, 10);
		}
		Fast(6f);
		Assert.Equal(takenAgain ? Me.position : new Vector3(0, 0, 40), red.position);
		Assert.Equal(0, Level.coins);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void KidnapperCannotTakeHostageAndRescuerDeathDropsIt()
	{
		// With Bob on Blue the local player is a Red kidnapper and cannot take the hostage.
		Begin("hostagerescue", Team.Blue);
		Assert.Equal(Team.Red, PlayerManager.GetTeam(1));
		Fast(16f);
		HostageManager hostage = HostageManager.me;
		Me.position = hostage.transform.position + Vector3.up;
		Host.Step(2);
		Assert.Null(hostage.carryingPlayer);
		Bob(hostage.transform.position, 100f);
		Host.Step(2);
		Assert.Equal(hostage.carryingPlayer, PlayerManager.GetPlayer(2).networkSWAT);
		Assert.True(Host.Drew("Warning! Enemy team picked up the hostage!"));
		Bob(new Vector3(0, 0, -20), 0f);
		Host.Step();
		Assert.Null(hostage.carryingPlayer);
		Assert.True(Host.Drew("dropped the hostage"));
		Assert.True(hostage.agent.isStopped);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void InfectionGoesOnWhileASoldierIsLeft()
	{
		Begin("zombieinfection", Team.Red);
		PhotonHost.AddPlayer(3, "Cid");
		PhotonHost.Spawn("Player", 3, new Vector3(8, 0, 5), Quaternion.identity);
		// Cid stays Blue, so a soldier remains after the local player turns Red and the round goes
		// on.
		PlayerManager.SetTeam(3, Team.Blue);
		Fast(16f);
		PhotonHost.Deliver(2, 1001, "ReceiveDamageFromPlayerRPC", 10f, 2, (byte)Team.Red, "Head", Vector3.forward, 10);
		Host.Step();
		Assert.Equal(Team.Red, PlayerManager.GetTeam(1));
		Assert.Equal(LevelState.PlayingWave, Level.levelState);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void FirstPlayerIsInfectedAndAHitOnlyHurtsHim()
	{
		Scenes.Start("zombieinfection");
		Host.Step();
		Assert.Equal(Team.Red, PlayerManager.GetTeam(1));
		Assert.Equal(11, PlayerManager.GetOutfit(1));
		PhotonHost.AddPlayer(2, "Bob");
		PhotonHost.Spawn("Player", 2, new Vector3(5, 0, 5), Quaternion.identity);
		PlayerManager.SetTeam(2, Team.Blue);
		Fast(16f);
		// A 30-point body shot from Blue Bob only cuts the infected local player to 70 hit points.
		PhotonHost.Deliver(2, 1001, "ReceiveDamageFromPlayerRPC", 30f, 2, (byte)Team.Blue, "Body", Vector3.forward, 10);
		Host.Step();
		Assert.Equal(70f, FPSPlayer.me.hitPoints);
		Assert.Equal(Team.Red, PlayerManager.GetTeam(1));
		Assert.False(SentTo(2, "ScoreUpdate", 50f));
		Assert.Equal(LevelState.PlayingWave, Level.levelState);
		Assert.Empty(Host.Exceptions);
	}
}
