/*
 * Runs the outfit and flag customization screen. Saved choices are restored from PlayerPrefs, and
 * the controls are drawn with the immediate-mode GUI each time GUIDrawer calls OnDGUI. Every
 * change is written straight back to PlayerPrefs. Switching outfits copies the old texture into
 * the material's _AlterTex slot and restarts _Phase, which Update ramps from 0 to 1 over one
 * second for the transition. BUY does not purchase here: it stores the outfit index under
 * BuyOutfit and returns to the menu scene.
 */
using UnityEngine;

public class CustomizeManager : MonoBehaviour, IGUI {
		
		public Texture2D editIcon;
		public Texture2D flags;
		public GUISkin skin;
		public GameObject swat;
		public SkinnedMeshRenderer meshRenderer;
		public Material[] outfits;
		public Light swatLight;
		public Texture2D logo;
		public AudioSource musicAS;

		private int currentOutfit;
		private int flag;
		private GUIStyle clearstyle = new GUIStyle();
		private bool isNameEditModeOn;
		/// <summary>
		/// One entry per outfit, true when that outfit's PlayerPrefs key holds 1.
		/// </summary>
		private bool[] isOwned;
		private string playerName = "Player";
		/// <summary>
		/// Last saved name. The text field always edits from this value, and a change is saved as
		/// soon as it differs.
		/// </summary>
		private string playerNamePrev = string.Empty;
		private float lastChange;

		void Awake () {
				isOwned = new bool[outfits.Length];
				for (int i = 0; i < isOwned.Length; i++) {
						isOwned [i] = PlayerPrefs.GetInt (Strings.PKeyOutfits [i]) == 1 ? true : false;
				}
				// A first run gets a random name such as "Player 48213", so later reads always
				// find the key.
				if (!PlayerPrefs.HasKey ("PlayerName")) {
						PlayerPrefs.SetString ("PlayerName", "Player " + UnityEngine.Random.Range (0, 1000000));
				}
				playerName = PlayerPrefs.GetString ("PlayerName");
				playerNamePrev = PlayerPrefs.GetString ("PlayerName");

				currentOutfit = PlayerPrefs.GetInt ("SelectedOutfit", 0);
				SetOutfit (currentOutfit);
				flag = PlayerPrefs.GetInt ("Flag", 63);
				SetFlag (flag);

				// Only x moves: the model is placed under the screen point ten grid widths from
				// the left edge.
				Vector3 nP = swat.transform.position;
				nP.x = Camera.main.ScreenToWorldPoint (new Vector3 (DGUI.GridWidth * 10.0f, 0, 0)).x;
				swat.transform.position = nP;

				if (PlayerPrefs.GetInt ("IsMusicOn") == 0) {
						musicAS.Pause ();
				} else {
						musicAS.Play ();
				}

				GUIDrawer.Register(this);
		}

		void OnDestroy ()
		{
				GUIDrawer.Unregister(this);
		}
		
		private void Update ()
		{
				if (Input.GetKeyDown (KeyCode.Escape)) {
						Application.LoadLevel ("menu");
				}

				// Time since the last switch, capped at 1, so the transition lasts exactly one
				// second.
				meshRenderer.material.SetFloat ("_Phase", Mathf.Clamp (Time.time - lastChange, 0, 1.0f));
		}

		public void OnDGUI ()
		{
				GUI.skin = skin;
				GUI.skin.button.fontSize = DGUI.FontSize3XLarge;
				GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
				GUI.skin.textField.fontSize = DGUI.FontSizeXXLarge;
				GUI.skin.button.alignment = TextAnchor.MiddleCenter;
				GUI.skin.label.alignment = TextAnchor.MiddleLeft;
				clearstyle.alignment = TextAnchor.MiddleRight;

				GUI.Button (new Rect (DGUI.GridWidth * 20.0f, 0, DGUI.GridWidth * 18.0f, DGUI.GridHeight * 8.0f), logo, clearstyle);

				//Actions
				if (GUI.Button (new Rect (DGUI.GridWidth * 2.0f, DGUI.GridHeight * 1.0f, DGUI.GridWidth * 5.0f, DGUI.GridHeight * 2.0f), "BACK")) {
						Application.LoadLevel ("menu");
				}

				if (GUI.Button (new Rect (DGUI.GridWidth * 3.0f, DGUI.GridHeight * 11.0f, DGUI.GridWidth * 3.0f, DGUI.GridHeight * 2.0f), "«")) {
						BrowseOutfits (false);
				}

				if (GUI.Button (new Rect (DGUI.GridWidth * 15.0f, DGUI.GridHeight * 11.0f, DGUI.GridWidth * 3.0f, DGUI.GridHeight * 2.0f), "»")) {
						BrowseOutfits (true);
				}


				// Buy is offered only for outfits not yet owned.
				if (!isOwned [currentOutfit]) {
						if (GUI.Button (new Rect (DGUI.GridWidth * 8.0f, DGUI.GridHeight * 11.0f, DGUI.GridWidth * 5.0f, DGUI.GridHeight * 2.0f), "BUY")) {
								PlayerPrefs.SetInt ("BuyOutfit", currentOutfit);
								Application.LoadLevel ("menu");
						}
				}

				GUI.DrawTextureWithTexCoords (new Rect (DGUI.GridWidth * 27.0f, DGUI.GridHeight * 10.5f, DGUI.GridWidth * 6.0f, DGUI.GridWidth * 3.0f), flags, Utility.GetFlag (flag));

				if (GUI.Button (new Rect (DGUI.GridWidth * 23.0f, DGUI.GridHeight * 11.0f, DGUI.GridWidth * 3.0f, DGUI.GridHeight * 2.0f), "«")) {
						flag--;
						SetFlag (flag);
				}

				if (GUI.Button (new Rect (DGUI.GridWidth * 34.0f, DGUI.GridHeight * 11.0f, DGUI.GridWidth * 3.0f, DGUI.GridHeight * 2.0f), "»")) {
						flag++;
						SetFlag (flag);
				}

				// Turning edit mode on moves keyboard focus to the control named PlayerName, which
				// is the text field below.
				if (GUI.Button (new Rect (DGUI.GridWidth * 22.0f, DGUI.GridHeight * 15.0f, DGUI.GridWidth * 4.0f, DGUI.GridHeight * 2.0f), editIcon)) {
						isNameEditModeOn = !isNameEditModeOn;
						if (isNameEditModeOn) {
								GUI.FocusControl ("PlayerName");
						}
				}

				GUI.SetNextControlName ("PlayerName");
				if (isNameEditModeOn) {
						playerName = GUI.TextField (new Rect (DGUI.GridWidth * 27.0f, DGUI.GridHeight * 15.0f, DGUI.GridWidth * 13.0f, DGUI.GridHeight * 2.0f), playerNamePrev);
						// Return closes edit mode; the typed text is still saved by the check
						// below.
						if (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Return) {
								isNameEditModeOn = false;
						}
						if (playerName != playerNamePrev) {
								PlayerPrefs.SetString ("PlayerName", playerName);
								playerNamePrev = playerName;
						}
				} else {
						GUI.Label (new Rect (DGUI.GridWidth * 27.0f, DGUI.GridHeight * 15.0f, DGUI.GridWidth * 13.0f, DGUI.GridHeight * 2.0f), playerName);
				}
		}
		
		void BrowseOutfits (bool next)
		{
				if (next) {
						// Adding outfits.Length keeps the value non-negative before the modulo.
						// With 4 outfits, going back from 0 gives (0 - 1 + 4) % 4 = 3, and forward
						// from 3 gives 0.
						currentOutfit = (currentOutfit + 1 + outfits.Length) % outfits.Length;
				} else {
						currentOutfit = (currentOutfit - 1 + outfits.Length) % outfits.Length;
				}
				SetOutfit (currentOutfit);
		}

		void SetOutfit (int i)
		{
				lastChange = Time.time;
				// The outgoing texture moves to _AlterTex before the new one replaces _MainTex, so
				// the shader has both ends of the transition. The random dissolve offset varies
				// the pattern each time.
				meshRenderer.material.SetTexture ("_AlterTex", meshRenderer.material.GetTexture ("_MainTex"));
				meshRenderer.material.SetTexture ("_MainTex", outfits [i].mainTexture);
				meshRenderer.material.SetFloat ("_Phase", 0.00f);
				meshRenderer.material.SetTextureOffset ("_DissolveTex", new Vector2 (UnityEngine.Random.Range (0.0f, 1.0f), UnityEngine.Random.Range (0.0f, 1.0f)));

				// Only owned outfits are saved as the selection, so browsing unowned ones leaves
				// the saved choice unchanged.
				if (isOwned [i]) {
						PlayerPrefs.SetInt ("SelectedOutfit", i);
				}
		}

		private void SetFlag (int f)
		{
				// The flag sits on the renderer's second material and is chosen by texture offset;
				// the index is saved immediately.
				meshRenderer.materials [1].SetTextureOffset ("_MainTex", Utility.GetFlagOffset (f));
				PlayerPrefs.SetInt ("Flag", f);
		}
}
