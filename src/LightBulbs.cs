/*
 * Tints the materials of chosen objects from a baked 3D grid of light colors loaded from a
 * Resources text asset named after the current scene. Start gathers the renderers and loads the
 * grid. LateUpdate then samples the grid at this transform's position plus offset, blends the
 * surrounding cells, and writes the color into every gathered material. The grid, origin, cell
 * size and dimensions are static, so all instances share them, and the data is reparsed only when
 * the scene name changes or no grid is loaded. With no light data, the materials are set to white.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LightBulbs : MonoBehaviour {
	/// <summary>
	/// Holds the resource path of the last load attempt, so another instance in the same scene
	/// skips parsing.
	/// </summary>
	private static string loadedFile;
	private static Color[,,] lights = null;
	private static Vector3 rootPos;
	private static float cellSize;

	private static int xi;
	private static int yi;
	private static int zi;

	private Transform t;
	/// <summary>
	/// A reusable buffer for the base cell index, kept to avoid allocating every frame.
	/// </summary>
	private int[] index = new int[ 3 ];

	private List<AffectedObject> gos;

	public GameObject[] affectedObjects;

	public Vector3 offset = Vector3.zero;

	private void Start() {
		t = transform;
		GetAffectedMaterials();
		LoadLightData ();
	}

	public void GetAffectedMaterials() {
		gos = new List<AffectedObject> ();
		foreach ( GameObject g in affectedObjects ) {
			if ( g != null ) {
				// Passing true includes inactive children, but only renderers enabled at
				// collection time are kept.
				Renderer[] rs = g.GetComponentsInChildren<Renderer> ( true ); 
				foreach ( Renderer r in rs ) {
					if ( r.enabled ) {
						AffectedObject o = new AffectedObject ();
						o.g = r.gameObject;
						o.r = r;
						// Renderer.materials returns this renderer's own material instances, so
						// tinting one object does not recolor shared materials.
						o.m = r.materials;
						gos.Add ( o );
					}
				}
			}
		}
	}

	/// <summary>
	/// OnEnable runs before Start, so on first activation the list is built twice; re-enabling
	/// rebuilds it to pick up hierarchy changes.
	/// </summary>
	private void OnEnable() {
		GetAffectedMaterials ();
	}
	
	private void LoadLightData() {
		string path = "LightData/" + Application.loadedLevelName;
		if ( path != loadedFile || lights == null ) {
			TextAsset ta = Resources.Load<TextAsset>( path );
			loadedFile = path;
			if ( ta != null ) {
				string entireText = ta.text;
				// The layout is comma-separated: values 0–2 are the grid origin, 3–5 are the cell
				// counts along x, y and z, and 6 is the cell size. Value 7 is one unbroken string
				// of six hex digits per cell, ordered x outermost and z innermost. Floats are
				// parsed with the invariant culture.
				string[] values = entireText.Split ( new char[] { ',' } );
				
				xi = int.Parse ( values [ 3 ] );
				yi = int.Parse ( values [ 4 ] );
				zi = int.Parse ( values [ 5 ] );

				lights = new Color[ xi, yi, zi ];

				cellSize = float.Parse ( values [ 6 ], CultureInfo.InvariantCulture );
				rootPos = new Vector3 ( float.Parse ( values [ 0 ], CultureInfo.InvariantCulture ), float.Parse ( values [ 1 ], CultureInfo.InvariantCulture ), float.Parse ( values [ 2 ], CultureInfo.InvariantCulture ) );
				string data = values [ 7 ];
				int dataIndex = 0;
				for ( int x = 0; x < xi; x++ ) {
					for ( int y = 0; y < yi; y++ ) {
						for ( int z = 0; z < zi; z++ ) {
							string currColor = "#" + data.Substring ( dataIndex * 6, 6 );
							Color c = Color.gray;
							ColorUtility.TryParseHtmlString ( currColor, out c );
							lights [ x, y, z ] = c;
							
							dataIndex++;
						}
					}
				}
			} else {
				lights = null;
				Debug.Log( "Light data does not exist in Resources folder!" );
			}
		}
	}

	/// <summary>
	/// Builds one collider-less, shadowless cube per grid cell at its world position, colored with
	/// that cell's light, to visualize the data.
	/// </summary>
	private void Draw() {
		Material m = (Material) Resources.Load( "m", typeof( Material ) );
		for ( int x = 0; x < xi; x++ ) {
			for ( int y = 0; y < yi; y++ ) {
				for ( int z = 0; z < zi; z++ ) {
					Color c = lights[ x, y, z ];
					GameObject cube = GameObject.CreatePrimitive( PrimitiveType.Cube );
					Destroy( cube.GetComponent<Collider>() );
					Renderer r = cube.GetComponent<Renderer>();
					r.material = m;
					r.material.color = c;
					r.receiveShadows = false;
					r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
					cube.transform.position = rootPos + new Vector3( x, y, z ) * cellSize;
					cube.transform.localScale = Vector3.one;
				}
			}
		}
	}

	void LateUpdate() {
		Color c = Color.white;

		if ( lights != null ) {
			float multiplier = 1.75f;
			Vector3 pos = t.position;
			// Converts the world position to fractional cell coordinates. For example, origin 0,
			// cell size 2 and position (3, 5, 1) give (1.5, 2.5, 0.5), which means base index (1,
			// 2, 0) and a fractional part of 0.5 on each axis.
			Vector3 p = ( pos + offset - rootPos ) / cellSize;
			Vector3 new_p = new Vector3 ( Mathf.Clamp( p.x, 0f, xi ), Mathf.Clamp( p.y, 0f, yi ), Mathf.Clamp( p.z, 0f, zi ) );
			index [ 0 ] = Mathf.Clamp( Mathf.FloorToInt( new_p.x ), 0, xi );
			index [ 1 ] = Mathf.Clamp( Mathf.FloorToInt( new_p.y ), 0, yi );
			index [ 2 ] = Mathf.Clamp( Mathf.FloorToInt( new_p.z ), 0, zi );
			Vector3 lastPartial = new Vector3( new_p.x % 1.0f, new_p.y % 1.0f, new_p.z % 1.0f );
			
			Vector3 sum = Vector3.zero;
			float sumCoef = 0f;
			for ( int xi_i = 0; xi_i <= 1; xi_i++ ) {
				for ( int yi_i = 0; yi_i <= 1; yi_i++ ) {
					for ( int zi_i = 0; zi_i <= 1; zi_i++ ) {
						// Each of the 8 surrounding corners is weighted by 1 minus its distance
						// from the sample point, and corners one cell or more away get 0. At
						// fraction (0.5, 0.5, 0.5) every corner is about 0.866 away, so each
						// weighs about 0.134 and the result is a plain average. At fraction (0, 0,
						// 0) only the base corner counts.
						float coef = 1f - Mathf.Min( new Vector3( xi_i - lastPartial.x, yi_i - lastPartial.y, zi_i - lastPartial.z ).magnitude, 1f );

						// Neighbor indices are clamped into the array, so at the far faces the
						// edge cell is reused.
						Color nc = lights[ Mathf.Clamp( index[ 0 ] + xi_i, 0, xi - 1 ), Mathf.Clamp( index[ 1 ] + yi_i, 0, yi - 1 ), Mathf.Clamp( index[ 2 ] + zi_i, 0, zi - 1 ) ];
						sum += new Vector3( nc.r, nc.g, nc.b ) * coef;
						sumCoef += coef;
					}
				}
			}
			// A small 0.015 lift is added and each channel capped at 1 before the whole color,
			// alpha included, is multiplied by 1.75. Channels can therefore reach 1.75.
			c = new Color( Mathf.Min( sum.x / sumCoef + 0.015f, 1f ), Mathf.Min( sum.y / sumCoef + 0.015f, 1f ), Mathf.Min( sum.z / sumCoef + 0.015f, 1f ) ) * multiplier;
		}

		foreach ( AffectedObject o in gos ) {
			// Skips entries whose object was destroyed or is inactive in the hierarchy, or whose
			// renderer is gone.
			if ( o.g != null && o.g.activeInHierarchy && o.r != null ) {
				foreach ( Material m in o.m ) {
					m.color = c;
				}

			}
		}
	}
}
