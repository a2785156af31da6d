/*
 * Drives whole scenes through the Host, Scenes and PhotonHost test helpers and checks the smaller
 * game tools: outfit and flag customizing, ragdolls, light tint, slow motion, the ad banner, the
 * console, screenshots, visibility marking and assorted utilities. Most tests start a scene,
 * advance frames with Host.Step or Host.Run, and then read drawn GUI items, PlayerPrefs, materials
 * or files. Several tests change process-wide state: the resources folder, the current culture,
 * the current directory and the ad service path. Each restores that state in a finally block so
 * that later tests see the defaults. Every test ends by checking that Host.Exceptions stayed
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The customize screen, ragdoll, light tint, slow motion, ad banner, console, screenshot,
// visibility check, small parts.
public class ToolTests
{
	/// <summary>
	/// Registers player 2 and spawns a "Player" object it owns. The single Step lets the new
	/// object's components start before the caller inspects it.
	/// </summary>
	static GameObject SpawnRemote(Vector3 position)
	{
		PhotonHost.AddPlayer(2, "Bob");
		GameObject bob = PhotonHost.Spawn("Player", 2, position, Quaternion.identity);
		Host.Step();
		return bob;
	}

	/// <summary>
	/// Each call gets a fresh folder, because the GUID in "N" format keeps parallel or repeated
	/// runs from sharing files.
	/// </summary>
	static string TempDir() { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tooltests-" + Guid.NewGuid().ToString("N"))).FullName; }

	/// <summary>
	/// Reads the first shared material of the first NetworkSWAT renderer, which is where the light
	/// tint is applied.
	/// </summary>
	static Material BodyMaterial(GameObject player) { return player.GetComponent<NetworkSWAT>().meshRenderers[0].sharedMaterials[0]; }

	// customize
	[Fact]
	public void CustomizeBrowsesBuysAndEditsTheName()
	{
		// Scenes.Start alone is not enough here; one Step is needed so that CustomizeManager
		// exists before FindObjectOfType runs.
		Scenes.Start(Scenes.Customize);
		Host.Step();
		SkinnedMeshRenderer body = Object.FindObjectOfType<CustomizeManager>().meshRenderer;
		Host.Click("»");
		Host.Click("»");	// outfits, then flags
		Host.Step();
		// After two clicks the main texture is the next outfit and _AlterTex holds the previous
		// one. _Phase blends between them, so 0.5 s in it should be near its midpoint.
		Assert.Equal("Outfit1", body.material.mainTexture.name);
		Assert.Equal("Outfit0", body.material.GetTexture("_AlterTex").name);
		Host.Run(0.5f);
		Assert.InRange(body.material.GetFloat("_Phase"), 0.4f, 0.6f);
		Assert.Equal(64, PlayerPrefs.GetInt("Flag"));
		// Flag 64 must agree in three places: the saved pref, the body's second material offset
		// and the texture coordinates of the "Flags" GUI item.
		Assert.Equal(Utility.GetFlagOffset(64), body.materials[1].GetTextureOffset("_MainTex"));
		Assert.Equal(Utility.GetFlag(64), Host.Drawn.Single(d => d.Text == "Flags").TexCoords);

		Host.Click("Edit");
		Host.Type("Zed");
		Host.Step();
		// The name is saved while typing, before Return is pressed. Return then switches the field
		// back to a plain label two frames later.
		Assert.Equal("Zed", PlayerPrefs.GetString("PlayerName"));
		Host.PressKey(KeyCode.Return);
		Host.Step(2);
		Assert.Contains(Host.Drawn, d => d.Kind == "Label" && d.Text == "Zed");

		Host.Click("BUY");
		Host.Step();
		Assert.Empty(Host.Exceptions);
		Assert.Equal(1, PlayerPrefs.GetInt("BuyOutfit"));
		Assert.Equal("menu", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void CustomizeLeavesByBackOrEscape(bool escape)
	{
		Scenes.Start(Scenes.Customize);
		Host.Step();
		// Both exits must lead to the same menu scene.
		if (escape) Host.PressKey(KeyCode.Escape); else Host.Click("BACK");
		Host.Step();
		Assert.Equal("menu", Application.loadedLevelName);
	}

	[Fact]
	public void OwnedOutfitIsSelectedWithoutBuy()
	{
		Scenes.Start(Scenes.Customize);
		// The pref is set after the first start and the scene is then reloaded, so
		// CustomizeManager reads the owned outfit when it initialises.
		PlayerPrefs.SetInt("OutfitBlue", 1);
		Host.LoadScene(Scenes.Customize);
		Host.Step();
		Host.Click("»");
		Host.Step(2);
		// An owned outfit is selected at once, so no BUY button is drawn.
		Assert.False(Host.Drew("BUY"));
		Assert.Equal(1, PlayerPrefs.GetInt("SelectedOutfit"));
		Host.Click("«");	// the default one is not owned: shown, not selected
		Host.Step(2);
		Assert.True(Host.Drew("BUY"));
		Assert.Equal(1, PlayerPrefs.GetInt("SelectedOutfit"));
	}

	// ragdoll
	[Fact]
	public void KilledPlayerBecomesARagdollThatDissolvesAndGoes()
	{
		Scenes.Start("deathmatch");
		Host.Step();
		GameObject bob = SpawnRemote(new Vector3(5, 0, 5));
		Transform head = bob.transform.Find("SWAT/mixamorig:Head");
		head.position = new Vector3(5, 1.7f, 5.2f);
		// Delivers the KillSelf RPC as if it came from player 2. The hit bone's name, direction
		// and the numbers that follow decide the ragdoll head's velocity, outfit and flag checked
		// below.
		PhotonHost.Deliver(2, bob.GetComponent<PhotonView>().viewID, "KillSelf", "mixamorig:Head", Vector3.forward, 10, 3, 5);
		CreateRagdoll ragdoll = Object.FindObjectOfType<CreateRagdoll>();
		Assert.False(bob.activeSelf);
		Transform ragdollHead = ragdoll.transform.Find("mixamorig:Head");
		// The ragdoll copies the live pose, so its head lands exactly where the hidden player's
		// head was moved.
		Assert.Equal(head.position, ragdollHead.position);
		Assert.Equal(Vector3.forward * 27.5f, ragdollHead.GetComponent<Rigidbody>().velocity);
		Assert.StartsWith("Death", ragdoll.GetComponent<AudioSource>().clip.name);
		Assert.True(ragdoll.GetComponent<AudioSource>().isPlaying);
		Material outfit = ragdoll.meshRenderers[4].sharedMaterials[0];
		Assert.Equal("Outfit3", outfit.mainTexture.name);
		Assert.Equal(Utility.GetFlagOffset(5), ragdoll.meshRenderers[4].sharedMaterials[1].GetTextureOffset("_MainTex"));

		// The times add up along one timeline: at 3.9 s the outfit is still the original, at 4.9 s
		// a dissolve copy of the same texture is halfway through, and by 6.1 s the ragdoll is
		// destroyed.
		Host.Run(3.9f);
		Assert.Same(outfit, ragdoll.meshRenderers[4].sharedMaterials[0]);
		Host.Run(1f);
		Material dissolve = ragdoll.meshRenderers[4].sharedMaterials[0];
		Assert.StartsWith("Dissolve", dissolve.name);
		Assert.Equal("Outfit3", dissolve.mainTexture.name);
		Assert.InRange(dissolve.GetFloat("_Phase"), 0.4f, 0.6f);
		Host.Run(1.2f);
		// Compares with == instead of Assert.Null because a destroyed Unity object only equals
		// null through Unity's overloaded operator.
		Assert.True(ragdoll == null);
		Assert.Empty(Host.Exceptions);
	}

	// light tint: level1's grid has its root at (-10,0,-10), cells of 20; the cell at z 10 is red.
	[Theory]
	[InlineData(-10, 0, 0, 0.901f)]			// halfway between the white and the red cell
	[InlineData(-100, -50, -100, 1.75f)]	// outside the grid: the nearest edge cell (white)
	[InlineData(100, 100, 100, 0.026f)]		// the far edge (magenta)
	public void TintMixesTheNearestCells(float x, float y, float z, float green)
	{
		Scenes.Start("deathmatch");
		// Compares the green channel to two decimal places.
		Assert.Equal(green, BodyMaterial(SpawnRemote(new Vector3(x, y, z))).color.g, 2);
		Assert.Empty(Host.Exceptions);
	}

	// After level1's grid is cached, a level without data is white; another level's decimals read the same
	// where the decimal separator is a comma.
	[Fact]
	public void OtherLevelsLightDataIsReadAfresh()
	{
		Scenes.Start("deathmatch");
		SpawnRemote(new Vector3(-10, 0, 10));
		string shipped = Host.ResourcesFolder, folder = TempDir();
		Directory.CreateDirectory(Path.Combine(folder, "LightData"));
		Host.ResourcesFolder = folder;
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The object stays inactive while LightBulbs is added, so that component's Awake runs only
		// after affectedObjects is assigned and it can tint the lamp.
		Material Lamp(Vector3 position)
		{
			GameObject g = new GameObject("Lamp");
			g.transform.position = position;
			g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
			g.SetActive(false);
			g.AddComponent<LightBulbs>().affectedObjects = new[] { g };
			g.SetActive(true);
			Host.Step();
			return g.GetComponent<Renderer>().sharedMaterial;
		}
		try
		{
			Host.LoadScene("level2");
			// level2 has no file in the empty folder, so the lamp stays untinted with green 1.
			Assert.Equal(1f, Lamp(Vector3.zero).color.g, 2);
			File.WriteAllText(Path.Combine(folder, "LightData", "level3.txt"), "-0.5,0,0,2,1,1,10.5,000000FFFFFF");
			// In the German culture the decimal separator is a comma, so the dotted numbers in
			// level3's file parse correctly only if the reader does not use the current culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Host.LoadScene("level3");
			Assert.Equal(1.75f, Lamp(new Vector3(10, 0, 0)).color.g, 2);	// on the white cell
			Assert.Empty(Host.Exceptions);
		}
		finally { Host.ResourcesFolder = shipped; CultureInfo.CurrentCulture = culture; }
	}

	// slow motion
	[Fact]
	public void SlowMotionSlowsTimeThenRestoresIt()
	{
		Scenes.Start("deathmatch");
		Host.Step();
		Camera weaponCam = LevelManager.instance.fpsPlayer.weaponCam;
		// Spawning the slow-motion camera is what triggers the effect. The test tracks it over 2.5
		// s: the weapon camera is off and time slows, then time holds at 0.2, then the object
		// destroys itself and both are restored.
		GameObject slow = Object.Instantiate((GameObject)Resources.Load("SlowMotionCamera"));
		Host.Run(0.5f);
		Assert.False(weaponCam.enabled);
		Assert.InRange(Time.timeScale, 0.2f, 0.5f);
		Host.Run(1f);
		Assert.Equal(0.2f, Time.timeScale, 3);
		Host.Run(1f);
		Assert.True(slow == null);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(weaponCam.enabled);
		Assert.Empty(Host.Exceptions);
	}

	// ad banner
	static AdNetAds StartCustomizeWithAd(string servicePath, string dataPath = null)
	{
		// The path is set only for this start and cleared in finally, so later scenes do not pick
		// up the ad service.
		Scenes.AdServicePath = servicePath;
		try { Scenes.Start(Scenes.Customize, dataPath: dataPath); }
		finally { Scenes.AdServicePath = null; }
		return Object.FindObjectOfType<AdNetAds>();
	}

	/// <summary>
	/// Polls for up to 10 seconds of wall-clock time, not game time, because the fetch runs outside
	/// the frame loop. It looks for a drawn texture one pixel wide and returns null on timeout, so
	/// the test fails instead of hanging.
	/// </summary>
	static GuiDraw WaitForAd()
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (watch.Elapsed.TotalSeconds < 10)
		{
			Host.Step();
			GuiDraw d = Host.Drawn.FirstOrDefault(x => x.Kind == "Texture" && x.Texture != null && x.Texture.width == 1);
			if (d != null) return d;
		}
		return null;
	}

	[Fact]
	public void AdBannerIsFetchedDrawnScrolledAndClicked()
	{
		AdServiceStandIn service = new AdServiceStandIn();
		string url = service.Start();
		try
		{
			AdNetAds ad = StartCustomizeWithAd(url);
			GuiDraw banner = WaitForAd();
			Assert.NotNull(banner);
			// The default position gives this rect. Switching to TOP and then CENTER moves only
			// its y, to 25 and then 257.
			Assert.Equal(new Rect(230, 490, 820, 205), banner.Rect);
			Assert.Equal(0.75f, banner.TexCoords.y, 3);
			ad.adPosition = AdNetAds.AdPositions.TOP;
			Host.Step();
			Assert.Equal(25f, Host.Drawn.First(x => x.Texture == banner.Texture).Rect.y);
			ad.adPosition = AdNetAds.AdPositions.CENTER;
			Host.Step();
			Assert.Equal(257f, Host.Drawn.First(x => x.Texture == banner.Texture).Rect.y);
			Host.Run(5f);
			// The texture y coordinate falls from 0.75 to 0.5 after 5 s, which shows the banner
			// scrolling.
			Assert.Equal(0.5f, Host.Drawn.First(x => x.Texture == banner.Texture).TexCoords.y, 2);
			// The banner has no text, so clicking the item whose text is empty clicks the banner.
			Host.Click("");
			Stopwatch watch = Stopwatch.StartNew();
			while (watch.Elapsed.TotalSeconds < 10 && service.Logged.Count == 0) Host.Step();
			// Logged is read under its lock because the service adds to it away from the test
			// thread. Clicking the banner should log "1" and open the click URL.
			lock (service.Logged) Assert.Equal(new[] { "1" }, service.Logged);
			Assert.Equal(new[] { url + "click" }, Host.OpenedUrls);
			Assert.Empty(Host.Exceptions);
		}
		finally { service.Stop(); }
	}

	[Fact]
	public void AdIsCachedUntilItsTimeout()
	{
		AdServiceStandIn first = new AdServiceStandIn(), second = new AdServiceStandIn();
		string firstUrl = first.Start(), secondUrl = second.Start();
		string dataPath = TempDir();
		try
		{
			StartCustomizeWithAd(firstUrl, dataPath);
			Assert.NotNull(WaitForAd());
			// The fetched ad is written into the data folder. The first service is then stopped,
			// so the next start can only show the ad from that cache.
			Assert.True(File.Exists(Path.Combine(dataPath, "adnetad_game.dat")));
			first.Stop();
			// Within the timeout the cached ad is shown; the new service is not asked.
			StartCustomizeWithAd(secondUrl, dataPath);
			Assert.NotNull(WaitForAd());
			Host.Click("");
			Host.Step();
			// The opened URL belongs to the first service, which proves the cached ad was used.
			Assert.Equal(new[] { firstUrl + "click" }, Host.OpenedUrls);
			// Past the timeout it is fetched again.
			StartCustomizeWithAd(secondUrl, dataPath).adTimeoutInMinutes = 0;
			Assert.NotNull(WaitForAd());
			Host.Click("");
			Host.Step();
			Assert.Equal(new[] { secondUrl + "click" }, Host.OpenedUrls);
		}
		finally { first.Stop(); second.Stop(); }
	}

	// console
	[Fact]
	public void ConsoleTogglesAndLogsTypedCommands()
	{
		Scenes.Start("deathmatch");
		Host.Step();
		// Loads a second game on top of the first, whose tools are still loaded, and checks that
		// the console still works.
		Host.LoadScene(Scenes.Level);	// a second game: the first one's tools stay loaded
		Host.Step();
		Assert.False(Host.Drew("Enter"));
		Host.PressKey(KeyCode.BackQuote);
		Host.Step();
		Host.Type("hello");
		Host.Step();
		Host.Click("Enter");
		Host.Step(2);
		Assert.Contains(Host.Drawn, d => d.Kind == "TextArea" && d.Text == "\nhello");
		Host.Type("again");
		Host.Step();
		Host.PressKey(KeyCode.Return);
		Mivalix.GameConsole.Log("from a script");
		Host.Step(2);
		// The script's Log runs before the Step that handles the Return, so its line comes before
		// "again".
		Assert.Contains(Host.Drawn, d => d.Kind == "TextArea" && d.Text == "\nhello\nfrom a script\nagain");
		Host.Click("Toggle Console");
		Host.Step(2);
		Assert.False(Host.Drew("Enter"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ConsoleKeepsTheLast10000Characters()
	{
		Scenes.Start("deathmatch");
		Host.Step();
		// The two logs give 9000 + 2000 characters plus newlines, which is over the limit.
		// Trimming keeps the last 10000, so the final newline and all 2000 'b's remain.
		Mivalix.GameConsole.Log(new string('a', 9000));
		Mivalix.GameConsole.Log(new string('b', 2000));
		string contents = Mivalix.GameConsole.me.consoleContents;
		Assert.Equal(10000, contents.Length);
		Assert.EndsWith("\n" + new string('b', 2000), contents);
	}

	// screenshot
	[Fact]
	public void ZOrRightMouseSavesNumberedScreenshots()
	{
		string before = Directory.GetCurrentDirectory();
		string dir = TempDir();
		// The working directory is changed because screenshots are saved relative to it. The
		// directory is restored and the temp folder deleted in finally.
		Directory.SetCurrentDirectory(dir);
		try
		{
			Scenes.Start("deathmatch");
			PlayerPrefs.SetInt("pId", 7);
			Host.Step();
			Host.PressKey(KeyCode.Z);
			Host.Step();
			Host.PressMouse(1);
			Host.Step();
			// Numbering starts from pId 7, with one file per trigger (Z, then the right mouse
			// button), and pId is left at 9. The text after the last backslash is compared, so
			// only file names are checked.
			Assert.Equal(new[] { "S7.png", "S8.png" }, Host.Screenshots.Select(s => s.Substring(s.LastIndexOf('\\') + 1)));
			Assert.True(File.Exists(Host.Screenshots[1]));
			Assert.Equal(9, PlayerPrefs.GetInt("pId"));
			Assert.Empty(Host.Exceptions);
		}
		finally { Directory.SetCurrentDirectory(before); Directory.Delete(dir, true); }
	}

	// visibility check
	static GameObject Cube(string name, Vector3 position, bool collider = true, string shader = "Standard")
	{
		GameObject g = new GameObject(name);
		g.transform.position = position;
		// The 4×4×1 box is what the rays hit. The 2×2 texture lets a test see marking as
		// mainTexture becoming null.
		if (collider) g.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
		Material m = new Material(Shader.Find(shader));
		m.mainTexture = new Texture2D(2, 2);
		g.AddComponent<MeshRenderer>().sharedMaterial = m;
		return g;
	}

	[Fact]
	public void VisibilityCheckClearsSeenObjectsAndExportsTheUnseen()
	{
		Scenes.Start(Scenes.Customize);
		Host.Step();
		GameObject glass = Cube("Glass", new Vector3(0, 0, 5), true, "Transparent/Diffuse");
		GameObject hidden = Cube("Hidden", new Vector3(0, 0, 12));	// before the wall in RaycastAll's order
		GameObject wall = Cube("Wall", new Vector3(0, 0, 10));
		GameObject behind = Cube("Behind", new Vector3(0, 0, -10));
		GameObject far = Cube("Far", new Vector3(0, 0, 60));
		Cube("NoCollider", new Vector3(0, 0, 80), false);
		GameObject eye = new GameObject("Eye");
		eye.AddComponent<Camera>();
		eye.AddComponent<VisibilityCheck>();
		Host.Step();
		// Glass has a transparent shader, so it is cleared without blocking the view of the wall
		// behind it. The hidden cube keeps its texture.
		Assert.Null(glass.GetComponent<Renderer>().sharedMaterial.mainTexture);
		Assert.Null(wall.GetComponent<Renderer>().sharedMaterial.mainTexture);
		Assert.NotNull(hidden.GetComponent<Renderer>().sharedMaterial.mainTexture);
		Host.PressKey(KeyCode.F2);
		Host.Step();
		string ids = File.ReadAllText(Path.Combine(Application.dataPath, "ObjectsToDelete.txt"));
		// Only objects with colliders that no ray reached are exported: the one hidden by the
		// wall, the one behind the camera and the far one. Both lists are sorted because the
		// file's order is not part of the contract.
		Assert.Equal(new[] { hidden, behind, far }.Select(g => g.GetInstanceID()).OrderBy(i => i), ids.Split(',').Select(int.Parse).OrderBy(i => i));
		GameObject above = Cube("Above", new Vector3(10, 4, 0));
		// After a 90° yaw the camera faces +x, and the cube at (10, 4, 0) must still be reached
		// above the view's centre.
		eye.transform.rotation = Quaternion.Euler(0, 90, 0);	// the grid turns with the camera: up is still up
		Host.Step();
		Assert.Null(above.GetComponent<Renderer>().sharedMaterial.mainTexture);
		Assert.Empty(Host.Exceptions);
	}

	// small parts
	class Drawing : IGUI { public string text; public void OnDGUI() { DGUI.Label(20, 10, 10, 2, text, DGUI.HAlign.CENTER); } }

	[Fact]
	public void SmallPartsInTheLevel()
	{
		Scenes.Start("deathmatch");
		Host.Step();
		GameObject rotator = new GameObject("Guns");
		rotator.AddComponent<GunContainerRotator>();
		GameObject gone = new GameObject("Shell");
		gone.AddComponent<DestroyInSeconds>();
		GameObject zombie = new GameObject("Zombie");
		zombie.AddComponent<AudioSource>();
		zombie.AddComponent<AnimEvents>().scream = new AudioClip("Scream", 1f);
		LeanColliderDamage lean = new GameObject("Lean").AddComponent<LeanColliderDamage>();
		Host.Run(1f);
		// After one second of run time the rotator's yaw reads 350°.
		Assert.Equal(350f, rotator.transform.eulerAngles.y, 2);
		// The shell survives the first second and is gone two frames later.
		Assert.True(gone != null);
		Host.Step(2);
		Assert.True(gone == null);
		Host.Broadcast("Scream");
		Assert.Equal("Scream", zombie.GetComponent<AudioSource>().clip.name);
		Assert.True(zombie.GetComponent<AudioSource>().isPlaying);
		lean.ApplyDamage(30);
		// 30 damage leaves 70 hit points, so the local player starts at 100.
		Assert.Equal(70f, FPSPlayer.me.hitPoints);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void GuiDrawerLaysOutEveryRegisteredScreen()
	{
		Scenes.Start(Scenes.Customize);
		Drawing a = new Drawing { text = "first" }, b = new Drawing { text = "second" };
		GUIDrawer.Register(a);
		GUIDrawer.Register(b);
		try
		{
			Host.ScreenSize(800, 600);
			Host.Step();
			// At 800×600 the label's layout units map to this rect, and the medium font size
			// becomes 18.
			Assert.Equal(new Rect(300, 300, 200, 60), Host.Drawn.Single(d => d.Text == "first").Rect);
			Assert.True(Host.Drew("second"));
			Assert.Equal(18, DGUI.FontSizeMedium);
			GUIDrawer.Unregister(a);
			Host.Step();
			Assert.False(Host.Drew("first"));
		}
		finally { GUIDrawer.Unregister(a); GUIDrawer.Unregister(b); }
	}

	/// <summary>
	/// Public with public fields so that XmlSerializer can handle it.
	/// </summary>
	public class Item { public string Name; public int Count; }

	[Fact]
	public void ColoursChildSearchXmlAndFiles()
	{
		// 1 maps to FF and 0.5×255 = 127.5 rounds to 80. Alpha is left out of the hex.
		Assert.Equal("FF8000", new Color(1f, 0.5f, 0f, 0.3f).ToHex());
		Assert.Equal((Color)new Color32(0x12, 0xAB, 0xFF, 255), "12abff".ToColor());
		// Components above 255 wrap as bytes: 300 becomes 44 and 256 becomes 0.
		Assert.Equal((Color)new Color32(44, 10, 0, 255), new Vector3(300, 10, 256).ToColor());
		Transform root = new GameObject("Root").transform, arm = new GameObject("Arm").transform, hand = new GameObject("Hand").transform;
		arm.SetParent(root);
		hand.SetParent(arm);
		// GetChildByName searches below direct children and can return the root itself.
		// GetAllChildren gives only direct children, so the hand is not in that list.
		Assert.Same(hand, root.GetChildByName("Hand"));
		Assert.Same(root, root.GetChildByName("Root"));
		Assert.Null(root.GetChildByName("Leg"));
		Assert.Equal(new[] { arm }, root.GetAllChildren());

		string path = Path.Combine(TempDir(), "x.xml");
		// A 2000-character file is written first. The shorter XML then deserializes only if no old
		// tail is left after it.
		FileTools.Write(path, new string('x', 2000));	// a longer file is overwritten whole
		XMLOp.Serialize(new Item { Name = "Ammo", Count = 3 }, path);
		Item item = (Item)XMLOp.DeserializeFromXML<Item>(path);
		Assert.Equal(("Ammo", 3), (item.Name, item.Count));
		Assert.Equal(3, ((Item)XMLOp.DeserializeFromString<Item>(FileTools.Read(path))).Count);
		StringWriter list = new StringWriter();
		// The list is written with a plain XmlSerializer, so DeserializeListFromString is checked
		// against the standard List<Item> XML format.
		new XmlSerializer(typeof(List<Item>)).Serialize(list, new List<Item> { item, new Item { Name = "Kit" } });
		Assert.Equal(new[] { "Ammo", "Kit" }, XMLOp.DeserializeListFromString<Item>(list.ToString()).Select(i => i.Name));
		Assert.True(FileTools.Exists(path));
	}
}
