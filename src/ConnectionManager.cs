/*
 * Shows a ping icon in multiplayer games: it registers with GUIDrawer so that OnDGUI draws it, and
 * SetStatus turns a ping value into the texture index that draw uses.
 */
using UnityEngine;

public class ConnectionManager : MonoBehaviour, IGUI {
	public Texture2D[] connectionTextures;
	
	/// <summary>
	/// Index 3 is used until SetStatus runs, so connectionTextures needs at least four entries.
	/// </summary>
	private int textureIndex = 3;
	
	private void Awake() {
        GUIDrawer.Register(this);
    }

    private void OnDestroy() {
        GUIDrawer.Unregister(this);
    }

    public void OnDGUI() {
        if (!LevelManager.instance.isSinglePlayer) {
            // Draw Ping Meter
            var size = DGUI.GridWidth * 2f;
            // The square icon is two grid cells wide, with its bottom edge at row 19.75.
            GUI.DrawTexture(new Rect(DGUI.GridWidth * 0.5f, DGUI.GridHeight * 19.75f - size, size, size), connectionTextures[textureIndex]);
        }
    }
    
	// Change texture
    public void SetStatus(float ping) {
			// The reset means a ping at or below PingLimits[1] drops any earlier index; higher
			// pings give lower indices, down to 0 above PingLimits[3].
			textureIndex = 3;
		
		if (ping > Constants.PingLimits[1] && ping <= Constants.PingLimits[2])
            textureIndex = 2;
        else if (ping > Constants.PingLimits[2] && ping <= Constants.PingLimits[3])
            textureIndex = 1;
        else if (ping > Constants.PingLimits[3])
            textureIndex = 0;
    }
}
