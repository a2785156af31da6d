/*
 * A ScriptableObject asset that records the world extents of a map texture and converts world
 * positions to map coordinates.
 */
using UnityEngine;

[System.Serializable]
public class MapSizeData : ScriptableObject {
	public Texture2D mapTexture;
	public Vector2 leftTop;
	public Vector2 rightBottom;
	public float scale = 0.0007f;
	public float distanceLimit = 50f;
	
	private Vector2 defaultOffset = new Vector2( -0.25f, -0.25f );
	public Vector2 GetTile( Vector3 position ) {
		// World x maps to the first coordinate and world z to the second, then both are shifted by
		// -0.25.
		return new Vector2( GetTileX ( position.x ), GetTileY ( position.z ) ) + defaultOffset;
	}
	
	public float GetTileX( float positionX ) {
		// The result is the position's fraction of the span from leftTop.x. For example, with
		// leftTop.x -100 and rightBottom.x 100, x = 0 gives 0.5.
		return ( positionX - leftTop.x )/ Mathf.Abs ( rightBottom.x - leftTop.x );
	}
	
	public float GetTileY( float positionY ) {
		// The second coordinate is measured from rightBottom.y, not from leftTop.y.
		return ( positionY - rightBottom.y ) / Mathf.Abs ( rightBottom.y - leftTop.y );
	}
}
