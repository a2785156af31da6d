using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The player's screens and controls in the level scene: shop, radar, touch and pad input, health pack,
// survival barriers.
public class PlayerTests
{
	static LevelManager Level { get { return LevelManager.instance; } }
	static InputControl Control { get { return Level.fpsPlayer.GetComponent<InputControl>(); } }
	static WeaponBehavior Weapon { get { return Level.playerWeapons.CurrentWeaponBehaviorComponent; } }

	// Starts a mode with the given PlayerPrefs already stored (as the menu leaves them); returns the data path.
	static string Start(string mode, params (string key, float value)[] prefs)
	{
		// A new GUID per call keeps each test's saved data apart.
		string dir = Path.Combine(Path.GetTempPath(), "PlayerTests" + Guid.NewGuid());
		Directory.CreateDirectory(dir);
		Host.Reset(dir);
		foreach (var (key, value) in prefs)
			if (key == "Sensitivity") PlayerPrefs.SetFloat(key, value); else PlayerPrefs.SetInt(key, (int)value);
		Scenes.Start(mode, dataPath: dir);
		Host.Run(1f);
		return dir;
	}

	/// <summary>
	/// Two frames let a click take effect and the GUI redraw before the next assertion.
	/// </summary>
	static void Click(string text) { Host.Click(text); Host.Step(2); }
	/// <summary>
	/// Finds the first drawn element whose text matches exactly. The result is null if nothing
	/// matched.
	/// </summary>
	static GuiDraw Drawn(string text) { return Host.Drawn.FirstOrDefault(d => d.Text == text); }
	/// <summary>
	/// The radar and HUD icons are the drawn textures, identified by their names.
	/// </summary>
	static string[] Icons() { return Host.Drawn.Where(d => d.Kind == "Texture").Select(d => d.Text).ToArray(); }

	static void OpenShop(int coins)
	{
		// Sets the coin total through a score update before the shop button is pressed.
		Level.ScoreUpdate(coins, 0);
		Assert.True(EasyButton.Down("ShopButton"));
		Host.Step();
	}

	// A remote player at offset from the local one, on the given team.
	static void Remote(Vector3 offset, Team team)
	{
		PhotonHost.AddPlayer(2, "Bob");
		PhotonHost.Spawn("Player", 2, Level.fpsPlayer.transform.position + offset, Quaternion.identity);
		PhotonHost.Deliver(2, 1, "SyncPlayerProperty", 2, (int)PlayerParams.team, (int)team);
	}

	/// <summary>
	/// With 1000 coins, the shotgun (600) and one damage upgrade (200) leave 200, which is written
	/// to the Coins pref. The second start in the same folder keeps weapon 9 and the 200 coins, and
	/// shows the next upgrade at 400.
	/// </summary>
	[Fact]
	public void ShopBuysUpgradesAndKeepsProgressForTheNextStart()
	{
		string dir = Start("deathmatch");
		OpenShop(1000);
		Assert.True(Host.Drew("©1000"));
		Click("»");
		Assert.True(Host.Drew("Shotgun"));
		Click("Buy for ©600");
		Assert.Equal(9, Level.playerWeapons.currentWeapon);
		Click("(+) ©200");
		Assert.Equal(55f, Weapon.damage);
		Assert.Equal(200, PlayerPrefs.GetInt("Coins"));
		Click("CLOSE");
		Assert.False(Level.shopManager.isShopOn);
		Assert.Empty(Host.Exceptions);

		Scenes.Start("deathmatch", dataPath: dir);
		Host.Run(1f);
		Assert.Equal(9, Level.playerWeapons.currentWeapon);
		OpenShop(0);
		Click("»");
		Assert.True(Host.Drew("©200"));
		Assert.True(Host.Drew("Equip Weapon"));
		Assert.True(Host.Drew("(+) ©400"));
		Click("Equip Weapon");
		Assert.Equal(9, Level.playerWeapons.currentWeapon);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void RadarShowsTheMapAroundThePlayerAndAnEnemy()
	{
		Start("deathmatch");
		Remote(new Vector3(10, 0, 0), Team.None);
		// With the player at (50, 1, 0) turned 90° about y, the map texture is expected at offset
		// (0.5, 0.25) and rotated to 90° about z. Bob 10 units away appears as an enemy icon.
		MapManager radar = MapManager.instance;
		Level.fpsPlayer.transform.position = new Vector3(50, 1, 0);
		radar.MouseLookComponent.transform.localRotation = Quaternion.Euler(0, 90, 0);
		Host.Step(2);
		Material map = radar.map.GetComponent<Renderer>().material;
		Assert.Same(radar.mapSizeData.mapTexture, map.GetTexture("_MainTex"));
		Assert.Equal(new Vector2(0.5f, 0.25f), map.GetTextureOffset("_MainTex"));
		Assert.Equal(90f, radar.map.localRotation.eulerAngles.z, 1);
		Assert.Contains("Enemy", Icons());
		Assert.Contains("Player", Icons());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TouchControlsMoveLookFireReloadAndSwitch()
	{
		// The asserted move values are the joystick input times 1.75: 0.5 gives 0.875 and 1 gives
		// 1.75. A 12.8-pixel swipe at sensitivity 1 gives a look of 2.
		Start("deathmatch", ("Sensitivity", 1));
		EasyJoystick.Move("MoveJoystick", new Vector2(0.5f, 1f));
		EasyTouch.Touch(TouchPhase.Began, 0, new Vector2(1000, 300), Vector2.zero);
		EasyTouch.Touch(TouchPhase.Moved, 0, new Vector2(1010, 300), new Vector2(12.8f, 0));
		EasyButton.Down("ReloadButton");
		EasyButton.Down("SwitchWeaponsButton");
		Host.Step();
		Assert.Equal(0.875f, Control.moveX, 3);
		Assert.Equal(1.75f, Control.moveY, 3);
		Assert.Equal(2f, Control.lookX, 3);
		Assert.True(Control.reloadPress && Control.selectNextPress);
		// The look joystick replaces the swipe value, so 0.5 in gives 0.5 out. Releasing both
		// sticks zeroes move and look.
		EasyJoystick.Move("Look", new Vector2(0.5f, 0));
		Host.Step();
		Assert.Equal(0.5f, Control.lookX, 3);
		EasyJoystick.Release("MoveJoystick");
		EasyJoystick.Release("Look");
		Host.Step();
		Assert.Equal(Vector2.zero, new Vector2(Control.moveX, Control.moveY));
		Assert.Equal(Vector2.zero, new Vector2(Control.lookX, Control.lookY));
		// Fire is held only after the warm-up. The 15 s run passes it, and releasing the button
		// clears the hold.
		Host.Run(15f);
		Assert.True(EasyButton.Down("PrimaryFireButton"));
		Assert.True(Control.fireHold);
		EasyButton.Up("PrimaryFireButton");
		Assert.False(Control.fireHold);
		Assert.Empty(Host.Exceptions);
	}

	// A GUI button and sprite placed in the level: a touch maps through the orthographic GUICamera onto the
	// button's Renderer or the sprite's Collider2D, and only the object under it answers.
	[Fact]
	public void CrossPlatformInputAnswersForTheTouchedObjectOnly()
	{
		Start("deathmatch");
		// The orthographic camera is centred on x 100, so the button at x 100 maps to the 640×360
		// screen centre. At the default orthographic size, 720 px span 10 units, or 72 px per
		// unit, so the sprite 3 units right is at 640 + 216 = 856.
		GameObject cam = new GameObject("GUI Camera") { tag = "GUICamera" };
		cam.transform.position = new Vector3(100, 0, -10);
		cam.AddComponent<Camera>().orthographic = true;
		GameObject button = new GameObject("Button");
		button.transform.position = new Vector3(100, 0, 0);
		button.AddComponent<MeshRenderer>();
		GameObject sprite = new GameObject("Sprite");
		sprite.transform.position = new Vector3(103, 0, 0);
		sprite.AddComponent<Collider2D>();
		Vector2 onButton = new Vector2(640, 360), onSprite = new Vector2(856, 360), corner = new Vector2(10, 10);
		void Touch(TouchPhase phase, Vector2 at) { Host.SetTouches(new Touch { phase = phase, position = at }); }

		Assert.False(CrossPlatformInput.IsObjectClickedDown(button));
		Touch(TouchPhase.Began, onButton);
		Assert.True(CrossPlatformInput.IsObjectClickedDown(button));
		// The second argument false makes the sprite be tested through its Collider2D instead of a
		// Renderer.
		Assert.False(CrossPlatformInput.IsObjectClickedDown(sprite, false));
		Touch(TouchPhase.Stationary, onSprite);
		Assert.True(CrossPlatformInput.IsObjectClicked(sprite, false));
		Assert.False(CrossPlatformInput.IsObjectClicked(button));
		// A touch moved off the button onto the sprite counts as cancelled for the button but as
		// clicked for the sprite.
		Assert.True(CrossPlatformInput.IsObjectClickedCanceled(button));
		Assert.False(CrossPlatformInput.IsObjectClickedCanceled(sprite, false));
		// A touch that ends away from both objects releases neither, and a hidden button no longer
		// answers.
		Touch(TouchPhase.Ended, corner);
		Assert.False(CrossPlatformInput.IsObjectClickedUp(button));
		Assert.False(CrossPlatformInput.IsObjectClickedUp(sprite, false));
		Touch(TouchPhase.Ended, onButton);
		Assert.True(CrossPlatformInput.IsObjectClickedUp(button));
		button.SetActive(false);
		Assert.False(CrossPlatformInput.IsObjectClickedUp(button));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void HealthPackButtonUsesOneBoughtPackToHeal()
	{
		// Two stored packs: a 60-point hit leaves 40, one pack restores 100 and the stored count
		// drops to 1.
		Start("deathmatch", ("HealthPack", 2));
		Level.fpsPlayer.ApplyDamage(60, 2, 0);
		Assert.True(EasyButton.Down("HealthPackButton"));
		Assert.Equal(100f, Level.fpsPlayer.hitPoints);
		Assert.Equal(1, PlayerPrefs.GetInt("HealthPack"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SurvivalRepairButtonRestoresDroppedPiecesForCoins()
	{
		Start("survival");
		BarrierManager barrier = GameObject.Find("Barriers").GetComponentsInChildren<BarrierManager>()[0];
		// Sixty damage on a four-plank barrier leaves health 40 and drops the first two planks.
		// The health is sent with barrier id 1, the first barrier.
		barrier.DamageBarrier(60);
		Assert.Equal(new[] { false, false, true, true }, barrier.barriers.Select(p => p.GetComponent<Rigidbody>().isKinematic));
		Assert.Contains(PhotonHost.Sent, s => s.Method == "SyncBarrierHealth" && (int)s.Args[0] == 1 && (float)s.Args[1] == 40f);
		barrier.ToggleRepairArea(true);
		Assert.True(EasyButton.Down("RepairButton"));
		Assert.True(FPSPlayer.me.repairSoundOn);
		// Two seconds of repair restore all 100 health and every plank, leave 20 coins and play a
		// clip whose name starts with "Restore".
		Host.Run(2f);
		Assert.Equal(100f, barrier.Health);
		Assert.All(barrier.barriers, p => Assert.True(p.GetComponent<Rigidbody>().isKinematic));
		Assert.Equal(20, Level.coins);
		Assert.StartsWith("Restore", barrier.GetComponent<AudioSource>().clip.name);
		Assert.False(Level.isRepairing);
		Assert.Empty(Host.Exceptions);
	}

	// ------------------------------------------------------------------ rules

	// Nothing is bought, upgraded or refilled without the coins for it.
	[Fact]
	public void ShopGreysWhatCoinsCannotPayAndClicksBuyNothing()
	{
		// With 10 coins each button is drawn disabled and clicking it changes nothing. The checks
		// cover weapon 8, ammo 90 and damage level 0 of primary weapon 0.
		Start("deathmatch");
		OpenShop(10);
		Click("»");
		foreach (string button in new[] { "Buy for ©600", "(+) ©150", "Buy Ammo: ©20" })
		{
			Assert.False(Drawn(button).Enabled);
			Click(button);
		}
		Assert.Equal(10, Level.coins);
		Assert.False(Level.weaponAttributes.PrimaryWeapons[1].IsOwned);
		Assert.Equal(8, Level.playerWeapons.currentWeapon);
		Assert.Equal(90, Weapon.ammo);
		Assert.Equal(0, Level.weaponAttributes.PrimaryWeapons[0].DamageLevel);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ShopAmmoStopsAtTheCapAndUpgradesAtFull()
	{
		Start("deathmatch");
		OpenShop(2000);
		// Ammo reaches its cap of 300 in seven purchases, and the eighth click is not charged. Two
		// damage upgrades reach Full, so 2000 − 7×20 − 150 − 300 = 1410 coins remain.
		for (int i = 0; i < 8; i++)
			Click("Buy Ammo: ©20");
		Assert.Equal(300, Weapon.ammo);
		Assert.False(Drawn("Ammo Full").Enabled);
		Click("(+) ©150");
		Click("(+) ©300");
		Assert.Equal(30f, Weapon.damage);
		Assert.False(Drawn("Full").Enabled);
		Assert.Equal(2000 - 7 * 20 - 150 - 300, Level.coins);
		Assert.Empty(Host.Exceptions);
	}

	// A team-mate 10 m away is a friend in team modes; flags and the rescue zone.
	[Theory]
	[InlineData("teamdeathmatch", "Friendly")]
	[InlineData("capturetheflag", "BlueFlag")]
	[InlineData("hostagerescue", "RescueZone")]
	public void RadarIconsFollowTheMode(string mode, string icon)
	{
		Start(mode);
		// Bob joins on the local player's own team, 10 units away.
		Remote(new Vector3(10, 0, 0), PlayerManager.GetTeam(PhotonNetwork.player.ID));
		Host.Step();
		Assert.Contains(icon, Icons());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void RadarLeavesOutFarPlayersAndHidesWhileDead()
	{
		Start("deathmatch");
		// An enemy 60 units away gets no icon. While the player is dead the player icon and the
		// map are hidden, and both return within nine seconds, which is after respawn.
		Remote(new Vector3(60, 0, 0), Team.None);
		Host.Step();
		Assert.DoesNotContain("Enemy", Icons());
		Renderer map = MapManager.instance.map.GetComponent<Renderer>();
		Level.fpsPlayer.ApplyDamage(200, 2, 0);
		Host.Step(2);
		Assert.DoesNotContain("Player", Icons());
		Assert.False(map.enabled);
		Host.Run(9f);
		Assert.Contains("Player", Icons());
		Assert.True(map.enabled);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void FireOnlyDuringTheRoundAndNotWhileInvulnerable()
	{
		Start("deathmatch");
		// Fire is refused during warm-up. After death it is refused again during the invulnerable
		// spell, even though the button itself reports pressed.
		EasyButton.Down("PrimaryFireButton");
		Assert.False(Control.fireHold);
		Host.Run(15f);
		Level.fpsPlayer.ApplyDamage(200, 2, 0);
		Host.Run(5.5f);
		Assert.Equal(PlayerState.Invulnerable, Level.playerState);
		Assert.True(EasyButton.Down("PrimaryFireButton"));
		Assert.False(Control.fireHold);
		Host.Run(3f);
		EasyButton.Press("PrimaryFireButton");
		Assert.True(Control.fireHold);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void NoMovementLateInWarmUpAndNothingWhilePaused()
	{
		Start("deathmatch", ("Sensitivity", 1));
		EasyJoystick.Move("MoveJoystick", new Vector2(0, 1));
		EasyTouch.Touch(TouchPhase.Began, 0, new Vector2(1000, 300), Vector2.zero);
		EasyTouch.Touch(TouchPhase.Moved, 0, new Vector2(1010, 300), new Vector2(12.8f, 0));
		// At 9.5 s into warm-up movement is held at zero while looking still works. By 15.5 s
		// movement returns, and pausing zeroes all four axes.
		Host.Run(9.5f);
		Assert.Equal(0f, Control.moveY);
		Assert.NotEqual(0f, Control.lookX);
		Host.Run(6f);
		Assert.NotEqual(0f, Control.moveY);
		Assert.True(EasyButton.Down("PauseButton"));
		Host.Step();
		Assert.Equal(new[] { 0f, 0f, 0f, 0f }, new[] { Control.moveX, Control.moveY, Control.lookX, Control.lookY });
		Assert.Empty(Host.Exceptions);
	}

	// Pad axes and bound buttons count only with IsJoystickOn=1.
	[Theory]
	[InlineData(1)]
	[InlineData(0)]
	public void PadWorksOnlyWhenSwitchedOn(int on)
	{
		// The pad prefs bind reload, switch and escape to pad buttons 4, 5 and 6. With the pad
		// off, axes and buttons all read zero or false.
		Start("deathmatch", ("IsJoystickOn", on), ("Sensitivity", 2), ("JKeyReload", 4), ("JKeySwitch", 5), ("JKeyEscape", 6));
		Host.SetAxis("Joystick Move X", 1);
		Host.SetAxis("Joystick Look X", 1);
		Host.Step(10);
		// A full move axis gives 1.75, as on touch, and a full look axis at sensitivity 2 gives 1.
		Assert.Equal(on * 1.75f, Control.moveX, 2);
		Assert.Equal(on * 1f, Control.lookX, 2);
		Host.PressMouse(4);
		Host.Step();
		Assert.False(Control.reloadPress);	// a mouse button is no pad button
		Host.PressKey(KeyCode.JoystickButton0 + 4);
		Host.PressKey(KeyCode.JoystickButton0 + 5);
		Host.Step();
		Assert.Equal(on == 1, Control.reloadPress && Control.selectNextPress);
		Host.PressKey(KeyCode.JoystickButton0 + 6);
		Host.Step();
		Assert.Equal(on == 1, Level.isPaused);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void NoHealthPackBoughtNothingHeals()
	{
		Start("deathmatch");
		Level.fpsPlayer.ApplyDamage(60, 2, 0);
		// With no stored pack the button reports not pressed, and a direct UseHealthPack call also
		// leaves 40 hit points and a count of 0.
		Assert.False(EasyButton.Down("HealthPackButton"));
		Level.UseHealthPack();
		Assert.Equal(40f, Level.fpsPlayer.hitPoints);
		Assert.Equal(0, PlayerPrefs.GetInt("HealthPack"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BarrierHealthArrivesFromOthersAndThroughSerialize()
	{
		Start("survival");
		PhotonHost.AddPlayer(2, "Bob");
		BarrierManager[] barriers = GameObject.Find("Barriers").GetComponentsInChildren<BarrierManager>();
		// Barrier id 2 addresses the second barrier (index 1). Health received from Bob drops two
		// planks and is not sent again.
		PhotonHost.Deliver(2, 1, "SyncBarrierHealth", 2, 30f);
		Assert.Equal(30f, barriers[1].Health);
		Assert.Equal(2, barriers[1].barriers.Count(p => !p.GetComponent<Rigidbody>().isKinematic));
		Assert.DoesNotContain(PhotonHost.Sent, s => s.Method == "SyncBarrierHealth");
		// Serialize and DeSerialize carry the health from one barrier to another.
		barriers[0].DeSerialize(barriers[1].Serialize());
		Assert.Equal(30f, barriers[0].Health);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Counts the planks whose Rigidbody is no longer kinematic, meaning the fallen ones.
	/// </summary>
	static int Fallen(BarrierManager barrier) { return barrier.barriers.Count(p => !p.GetComponent<Rigidbody>().isKinematic); }

	// The pad's repair button needs the repair area, damage stops a repair, a reset barrier breaks again; the
	// skip button works only between waves, shown when that state arrives; kills count.
	[Fact]
	public void PadRepairSkipAndZombieKills()
	{
		Start("survival", ("JKeyRepair", 3));
		BarrierManager barrier = GameObject.Find("Barriers").GetComponentsInChildren<BarrierManager>()[0];
		// The extra barrier has seven planks cloned cyclically from the first barrier's four.
		GameObject seven = new GameObject("Seven planks");
		seven.AddComponent<AudioSource>();
		BarrierManager sevenPlanks = seven.AddComponent<BarrierManager>();
		sevenPlanks.hitClips = sevenPlanks.dropClips = barrier.dropClips;
		sevenPlanks.barriers = Enumerable.Range(0, 7).Select(i => UnityEngine.Object.Instantiate(barrier.barriers[i % 4])).ToArray();
		Host.Step();
		sevenPlanks.DamageBarrier(15);		// 85 of 100 leaves 6 of 7 planks
		Assert.Equal(1, Fallen(sevenPlanks));

		KeyCode pad3 = KeyCode.JoystickButton0 + 3;
		// Pressing the pad button outside the repair area leaves health at 70. Inside the area,
		// holding it for one second restores 100.
		barrier.DamageBarrier(30);
		Host.PressKey(pad3);
		Host.Step(2);
		Assert.Equal(70f, barrier.Health);
		barrier.ToggleRepairArea(true);
		Host.HoldKey(pad3, true);
		Host.Run(1f);
		Assert.Equal(100f, barrier.Health);
		Host.HoldKey(pad3, false);
		Host.Step();
		barrier.DamageBarrier(30);
		Host.HoldKey(pad3, true);
		Host.Step(2);
		Assert.True(Level.isRepairing && FPSPlayer.me.repairSoundOn);
		// Any damage during a repair stops both the repair and its sound.
		barrier.DamageBarrier(10);
		Assert.False(Level.isRepairing || FPSPlayer.me.repairSoundOn);
		// After a reset no plank has fallen, and 60 damage again drops two.
		barrier.ResetBarrier();
		Assert.Equal(0, Fallen(barrier));
		barrier.DamageBarrier(60);
		Assert.Equal(2, Fallen(barrier));

		// The skip button answers only once the BetweenWaves state has arrived. While it is held
		// the time scale is the fast break scale, and releasing it restores 1.
		Assert.False(EasyButton.Down("SkipButton"));
		PhotonHost.AddPlayer(2, "Bob");
		PhotonHost.Deliver(2, 1, "SyncRoomProperty", (int)RoomParams.LevelState, (int)LevelState.BetweenWaves);
		Assert.True(EasyButton.Down("SkipButton"));
		Assert.Equal(SurvivalManager.me.fastBreakTimeScale, Time.timeScale);
		EasyButton.Up("SkipButton");
		Assert.Equal(1f, Time.timeScale);

		// A score update from Bob counts one killed zombie and leaves the player with 60 coins.
		PhotonHost.Deliver(2, 1, "ScoreUpdate", 50f, 1);
		Assert.Equal(1, SurvivalManager.me.killedZombies);
		Assert.Equal(60, Level.coins);
		Assert.Empty(Host.Exceptions);
	}
}
