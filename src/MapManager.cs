using UnityEngine;

/// <summary>
/// This class fits a map around the screen and moves it to the x,z position of the player while
/// matching the y rotation.
/// 
/// It also sets the players and colour flags positions based on their positions on the world map.
/// 
/// The map texture and its size data are loaded from the resources for the level being played.
/// </summary>
public class MapManager : MonoBehaviour, IGUI
{	
	public Camera cam;
	public Transform map;
	
	// Radar icon textures
	public Texture2D enemyTexture;
	public Texture2D friendlyTexture;
	public Texture2D blueFlagTexture;
	public Texture2D redFlagTexture;
	public Texture2D hostageTexture;
	public Texture2D playerTexture;
	public Texture2D rescueZonTexture;
	
	// Player movement scripts
	public FPSRigidBodyWalker FPSWalkerComponent;
	public SmoothMouseLook MouseLookComponent;
	
	// Texture of the radar icon currently being drawn
	public Texture2D textureToDraw;
	
	// Map data containing tile amount and tx, and tz
	[HideInInspector]
	public MapSizeData mapSizeData;
	
	// Map renderer to set need to player's position
	[HideInInspector]
	public Renderer mapRenderer;
	
	// Singleton instance
	public static MapManager instance;
	
	// Hostage and rescue zone
	[HideInInspector]
	public GameObject hostage;
	[HideInInspector]
	public GameObject rescueZone;

    // Fields
    private Vector3 playerPosition;
    private Vector2 screenPoint;
    private float angle;
    private float distance;
    private float radarPointSize;
    private float halfRadarPointSize;
    private float radarIconScreenRatio = 80;

    private void Awake()
	{
		instance = this;
		mapRenderer = map.GetComponent<Renderer>();
		// The asset path comes from the stored level number; mapSizeData is used below without a
		// null check, so a missing asset fails here.
		mapSizeData = Resources.Load<MapSizeData>("MapSizeData/level" + PlayerPrefs.GetInt("LevelToBeLoaded"));
        // Icon size follows screen width. Example: 1920 pixels / 80 gives 24 pixel icons.
        radarPointSize = Screen.width / radarIconScreenRatio;
        halfRadarPointSize = radarPointSize / 2;
        
		if(LevelManager.instance.gameMode == GameMode.FFA) // Disables renderer
		{
			mapRenderer.enabled = false;
			// Awake still runs to the end, so the texture is set and the GUI registered even in
			// free-for-all; OnDGUI then hides the map because enabled is false.
			this.enabled = false; // Disable script so that we save on performance
		}
		
		mapRenderer.material.SetTexture("_MainTex", mapSizeData.mapTexture);
		GUIDrawer.Register(this);
	}
	
	private void OnDestroy()
    {
		// Unregistering keeps GUIDrawer from calling a destroyed instance.
		GUIDrawer.Unregister(this);
	}
	
	private void LateUpdate()
	{
		if(mapRenderer.enabled)
		{
			// Set map rotation according to player's rotation
			map.localRotation = Quaternion.Euler(0f, 0f, MouseLookComponent.transform.localRotation.eulerAngles.y); 

			//Change the (visible) tile in the texture according to the player's position
			if(mapSizeData != null)
				mapRenderer.material.SetTextureOffset("_MainTex", mapSizeData.GetTile(FPSWalkerComponent.transform.position));
		}
	}

    /// <summary>
    /// Draw GUI method
    /// </summary>
    public void OnDGUI()
    {
        if (this.enabled && LevelManager.instance.playerState == PlayerState.Alive)
        {
            // If team based gameplay draw enemies and friendlies as icons separately on the mini map
            if (LevelManager.instance.gameMode != GameMode.FFA)
            {
                foreach(var player in PlayerManager.me.playerData)
                {
                    // The local player is skipped here and drawn on its own with the Player icon.
                    if(player.Value.ID != PhotonNetwork.player.ID && player.Value.alive && player.Value.transform != null)
                    {
                        // In Deathmatch every other player counts as an enemy, even on the same
                        // team.
                        if (LevelManager.instance.gameMode == GameMode.Deathmatch || player.Value.team != PlayerManager.GetTeam(PhotonNetwork.player.ID))
                        {
                            DrawOnRadarGUI(player.Value.transform.position, RadarPointType.Enemy);
                        }
                        else
                        {
                            DrawOnRadarGUI(player.Value.transform.position, RadarPointType.Friendly);
                        }
                    }
                }
            }

            if(LevelManager.instance.gameMode == GameMode.HostageRescue)
            {
                if (rescueZone != null)
                    DrawOnRadarGUI(rescueZone.transform.position, RadarPointType.RescueZone);
                if (hostage != null)
                    DrawOnRadarGUI(hostage.transform.position, RadarPointType.Hostage);
            }
            
            DrawOnRadarGUI(transform.position, RadarPointType.Player);
            
            // Draw the flags
            if (FlagManager.BlueFlag != null && LevelManager.instance.gameMode == GameMode.CaptureTheFlag)
                DrawOnRadarGUI(FlagManager.BlueFlag.transform.position, RadarPointType.BlueFlag);
            if (FlagManager.RedFlag != null && LevelManager.instance.gameMode == GameMode.CaptureTheFlag)
                DrawOnRadarGUI(FlagManager.RedFlag.transform.position, RadarPointType.RedFlag);
            
            // The renderer is turned back on here after a respawn, since the else branch hides it
            // while the player is not alive.
            if (mapRenderer.enabled == false)
            {
                mapRenderer.enabled = true;
            }
        }
        else
        {
            if (mapRenderer.enabled)
            {
                mapRenderer.enabled = false;
            }
        }
    }

    // Draw a given texture at the world point position at the screen relative to the local player
    private void DrawOnRadarGUI(Vector3 position, RadarPointType type)
    {
        playerPosition = FPSWalkerComponent.transform.position;

        // Heights are dropped so angle and distance use only the ground plane x,z.
        playerPosition.y = 0;
        position.y = 0;

        angle = Angle(Vector3.right, position - playerPosition);
        distance = Vector3.Distance(position, playerPosition);

        // Points at or beyond distanceLimit are not drawn at all rather than clamped to the edge.
        if (distance < mapSizeData.distanceLimit)
        {
            // The icon sits at map.position pushed along the map's right axis, turned by the
            // signed world angle and scaled by distance. Example: scale 0.01 and distance 40 put
            // the icon 0.4 units from the map centre.
            screenPoint = cam.WorldToScreenPoint((map.position + (Quaternion.AngleAxis(angle, -map.forward) * map.right) * mapSizeData.scale * distance));

            switch (type)
            {
                case RadarPointType.BlueFlag:
                    textureToDraw = blueFlagTexture;
                    break;
                case RadarPointType.RedFlag:
                    textureToDraw = redFlagTexture;
                    break;
                case RadarPointType.Enemy:
                    textureToDraw = enemyTexture;
                    break;
                case RadarPointType.Friendly:
                    textureToDraw = friendlyTexture;
                    break;
                case RadarPointType.Hostage:
                    textureToDraw = hostageTexture;
                    break;
                case RadarPointType.Player:
                    textureToDraw = playerTexture;
                    break;
                case RadarPointType.RescueZone:
                    textureToDraw = rescueZonTexture;
                    break;
                // An unmatched type keeps the texture left from the previous call.
                default:
                    break;
            }

            // GUI space has y pointing down while WorldToScreenPoint has y pointing up, so y is
            // flipped against Screen.height before centring the icon.
            GUI.DrawTexture(new Rect(screenPoint.x - halfRadarPointSize, ((Screen.height) - screenPoint.y) - halfRadarPointSize, radarPointSize, radarPointSize), textureToDraw);
        }
    }
	
	public float Angle(Vector3 a, Vector3 b)
    {
		// Vector3.Angle returns 0 to 180 only; the sign of the cross product's y picks the side,
		// giving -180 to 180 around the world up axis.
		return Vector3.Angle(a,b) * Mathf.Sign(Vector3.Cross(a,b).y);
	}
}
