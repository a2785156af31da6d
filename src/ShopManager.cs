/*
 * Runs an in-game weapon shop drawn with Unity's immediate-mode GUI, where the player spends coins
 * to buy, equip and upgrade weapons and to buy ammo. OnDGUI rebuilds the layout and draws both
 * panels on each pass, and button clicks call the private buy, equip, upgrade and ammo methods.
 * The fields shopWeapons, shopTextures, shopWeaponIndex and shopEquippedIndex always describe
 * whichever slot, primary or secondary, is selected, and ModifyShop re-points them when the slot
 * changes. Purchases change LevelManager's coins and save the coin total and the equipped indices
 * to PlayerPrefs, while stat changes go through weaponAttributes.Save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

public class ShopManager : MonoBehaviour, IGUI
{
	public GUISkin skin;
	public Texture2D progressBar, progressBarPossible, progressBarBg;
	
	public Texture2D[] primaryWeaponTextures, secondaryWeaponTextures;
	public AudioClip buyAmmoSoundFX, buySoundFX;
	
	/// <summary>
	/// Two kinds of index are kept: "ShopIndex" values are positions in the slot's shop list, and
	/// "WeaponsIndex" values are WeaponArrayIndex values into the player's weapon array.
	/// shopPrimaryWeaponIndex and shopSecondaryWeaponIndex are each slot's browse cursor, and
	/// shopWeaponIndex and shopEquippedIndex hold copies of them for the active slot.
	/// </summary>
	private int equippedPrimaryShopIndex, equippedSecondaryShopIndex, equippedPrimaryWeaponsIndex, equippedSecondaryWeaponsIndex, shopWeaponIndex, shopPrimaryWeaponIndex, shopSecondaryWeaponIndex, shopEquippedIndex;
	private List<WeaponAttribute> shopWeapons;
	private Texture2D[] shopTextures;
	
	[HideInInspector]
	public bool isShopOn = true;
	
	/// <summary>
	/// 0 is primary and 1 is secondary, in the order of buySlotNames. The grid is drawn from
	/// buySlotPrev, which starts at 0 to match Start's primary lists, so buySlot's starting 1 is
	/// overwritten on the first draw.
	/// </summary>
	private int buySlot = 1, buySlotPrev;
	
	// GUI rect values
	private Rect mainContainerBox, coinsLabel, weaponSelectionGrid, currentlyEquippedBox, equippedWeaponLabel, equippedDamageLabel, equippedDamageProgressBar, equippedDamageProgressBarBg, damageUpgradeButton, equippedClipSizeLabel, equippedClipSizeProgressBar, equippedClipSizeProgressBarBg, clipSizeUpgradeButton, equippedRangeLabel, equippedRangeProgressBar, equippedRangeProgressBarBg, rangeUpgradeButton, buyAmmoButton, currentAmmoLabel,  nextWeaponButton, previousWeaponButton, shopContainerBox, shopWeaponTextureLabel, shopDamageLabel, shopDamageProgressBar, shopDamageProgressBarBg, shopClipSizeLabel, shopClipSizeProgressBar, shopClipSizeProgressBarBg, shopRangeLabel, shopRangeProgressBar, shopRangeProgressBarBg, buyWeaponButton, closeShopButton, openShopButton;
	
	private string[] buySlotNames = new string[]{"PRIMARY", "SECONDARY"};

	//Setup Values
	void Awake()
	{
		// Writes defaults on the first run so that the GetInt calls below always read a stored
		// value.
		if (!PlayerPrefs.HasKey("EquippedPrimaryShopIndex")) PlayerPrefs.SetInt("EquippedPrimaryShopIndex", 0);
		if (!PlayerPrefs.HasKey("EquippedSecondaryShopIndex")) PlayerPrefs.SetInt("EquippedSecondaryShopIndex", 0);
		if (!PlayerPrefs.HasKey("EquippedPrimaryWeaponsIndex")) PlayerPrefs.SetInt("EquippedPrimaryWeaponsIndex", 8);
		if (!PlayerPrefs.HasKey("EquippedSecondaryWeaponsIndex")) PlayerPrefs.SetInt("EquippedSecondaryWeaponsIndex", 12);
		
		equippedPrimaryShopIndex = PlayerPrefs.GetInt("EquippedPrimaryShopIndex");
		equippedPrimaryWeaponsIndex = PlayerPrefs.GetInt("EquippedPrimaryWeaponsIndex");
		equippedSecondaryShopIndex = PlayerPrefs.GetInt("EquippedSecondaryShopIndex");
		equippedSecondaryWeaponsIndex = PlayerPrefs.GetInt("EquippedSecondaryWeaponsIndex");
		
		// Paired with Unregister in OnDestroy, so the registration lasts exactly as long as this
		// component.
		GUIDrawer.Register(this);
	}
	
	void OnDestroy()
	{
		GUIDrawer.Unregister(this);
	}
	
	void Start()
	{
		// Opens on the primary list with cursor 0, and needs LevelManager.instance and its
		// weaponAttributes to exist already.
		shopWeapons = LevelManager.instance.weaponAttributes.PrimaryWeapons;
		shopWeaponIndex = shopPrimaryWeaponIndex;
		shopTextures = primaryWeaponTextures;
		shopEquippedIndex = equippedPrimaryShopIndex;
	}

	private void CalculateRects()
	{
		// Every rect is measured in DGUI grid cells and recomputed on each draw, so the layout
		// follows the current GridWidth and GridHeight. For example, with GridWidth 20,
		// mainContainerBox starts at x 20 and is 760 wide.
		mainContainerBox = new Rect(DGUI.GridWidth * 1, DGUI.GridHeight * 2, DGUI.GridWidth * 38, DGUI.GridHeight * 17);
		coinsLabel = new Rect(DGUI.GridWidth * 3, DGUI.GridHeight * 3, DGUI.GridWidth * 8, DGUI.GridHeight * 2);
		weaponSelectionGrid = new Rect(DGUI.GridWidth * 14, DGUI.GridHeight * 3, DGUI.GridWidth * 12, DGUI.GridHeight * 2);
		
		currentlyEquippedBox = new Rect(DGUI.GridWidth * 2, DGUI.GridHeight * 5, DGUI.GridWidth * 18, DGUI.GridHeight * 13);		
		buyAmmoButton = new Rect(DGUI.GridWidth * 6, DGUI.GridHeight * 16, DGUI.GridWidth * 9, DGUI.GridHeight * 1.5f);
		previousWeaponButton = new Rect(DGUI.GridWidth * 21.2f, DGUI.GridHeight * 8, DGUI.GridWidth * 2, DGUI.GridHeight * 2);
		nextWeaponButton = new Rect(DGUI.GridWidth * 34.8f, DGUI.GridHeight * 8, DGUI.GridWidth * 2, DGUI.GridHeight * 2);
		
		shopWeaponTextureLabel = new Rect(DGUI.GridWidth * 24.5f, DGUI.GridHeight * 5, DGUI.GridWidth * 9, DGUI.GridHeight * 7);
		buyWeaponButton = new Rect(DGUI.GridWidth * 25, DGUI.GridHeight * 16, DGUI.GridWidth * 9, DGUI.GridHeight * 1.5f);
		
		closeShopButton = new Rect(DGUI.GridWidth * 33, DGUI.GridHeight * 3, DGUI.GridWidth * 4, DGUI.GridHeight * 2);
		openShopButton = new Rect(DGUI.GridWidth * 35, DGUI.GridHeight * 1, DGUI.GridWidth * 4, DGUI.GridHeight * 2);
		
		// Labels
		currentAmmoLabel = new Rect(DGUI.GridWidth * 6.5f, DGUI.GridHeight * 9, DGUI.GridWidth * 12, DGUI.GridHeight);
		equippedWeaponLabel = new Rect(DGUI.GridWidth * 6.5f, DGUI.GridHeight * 5, DGUI.GridWidth * 9, DGUI.GridHeight * 7);
		
		equippedDamageLabel = new Rect(DGUI.GridWidth * 3.5f, DGUI.GridHeight * 11, DGUI.GridWidth * 9, DGUI.GridHeight);
		equippedClipSizeLabel = new Rect(DGUI.GridWidth * 3.5f, DGUI.GridHeight * 12.5f, DGUI.GridWidth * 9, DGUI.GridHeight);
		equippedRangeLabel = new Rect(DGUI.GridWidth * 3.5f, DGUI.GridHeight * 14, DGUI.GridWidth * 9, DGUI.GridHeight);
		
		// Progress bar and reference
		equippedDamageProgressBarBg = new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 11.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		// Each bar starts with the same rect as its background, five cells wide, and OnDGUI
		// narrows its width before drawing.
		equippedDamageProgressBar = new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 11.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		equippedClipSizeProgressBarBg = new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 12.6f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		equippedClipSizeProgressBar = new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 12.6f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		equippedRangeProgressBarBg = new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 14.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		equippedRangeProgressBar = new Rect(DGUI.GridWidth * 8, DGUI.GridHeight * 14.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		
		
		shopContainerBox = new Rect(DGUI.GridWidth * 20, DGUI.GridHeight * 5, DGUI.GridWidth * 18, DGUI.GridHeight * 13);
		
		// Labels
		shopDamageLabel = new Rect(DGUI.GridWidth * 24.5f, DGUI.GridHeight * 11, DGUI.GridWidth * 10, DGUI.GridHeight);
		shopClipSizeLabel = new Rect(DGUI.GridWidth * 24.5f, DGUI.GridHeight * 12.5f, DGUI.GridWidth * 10, DGUI.GridHeight);
		shopRangeLabel = new Rect(DGUI.GridWidth * 24.5f, DGUI.GridHeight * 14, DGUI.GridWidth * 10, DGUI.GridHeight);
		
		// Progress bar and reference
		shopDamageProgressBarBg = new Rect(DGUI.GridWidth * 29.2f, DGUI.GridHeight * 11.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		shopDamageProgressBar = new Rect(DGUI.GridWidth * 29.2f, DGUI.GridHeight * 11.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		shopClipSizeProgressBarBg = new Rect(DGUI.GridWidth * 29.2f, DGUI.GridHeight * 12.6f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		shopClipSizeProgressBar = new Rect(DGUI.GridWidth * 29.2f, DGUI.GridHeight * 12.6f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		shopRangeProgressBarBg = new Rect(DGUI.GridWidth * 29.2f, DGUI.GridHeight * 14.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		shopRangeProgressBar = new Rect(DGUI.GridWidth * 29.2f, DGUI.GridHeight * 14.1f, DGUI.GridWidth * 5, DGUI.GridHeight * 0.75f);
		
		damageUpgradeButton = new Rect(DGUI.GridWidth * 14, DGUI.GridHeight * 11, DGUI.GridWidth * 5, DGUI.GridHeight * 1.25f);
		clipSizeUpgradeButton = new Rect(DGUI.GridWidth * 14, DGUI.GridHeight * 12.5f, DGUI.GridWidth * 5, DGUI.GridHeight * 1.25f);
		rangeUpgradeButton = new Rect(DGUI.GridWidth * 14, DGUI.GridHeight * 14, DGUI.GridWidth * 5, DGUI.GridHeight * 1.25f);
	}
	public void OnDGUI()
	{
		// The shop can show only between waves, during warm-up, or in a non-default game mode. It
		// also needs single-player or a joined Photon room, and the game must not be paused.
		// Otherwise isShopOn is cleared, so the shop stays closed when these conditions return
		// until ToggleShop(true) is called.
		if((LevelManager.instance.levelState == LevelState.BetweenWaves || LevelManager.instance.levelState == LevelState.WarmUp || LevelManager.instance.gameMode != default(GameMode)) && (LevelManager.instance.isSinglePlayer || (!LevelManager.instance.isSinglePlayer && PhotonNetwork.inRoom)) && !LevelManager.instance.isPaused)
		{
			CalculateRects();
			
			GUI.skin = skin;
			// These sizes are written onto the shared skin, and later lines change them between
			// controls within the same pass.
			GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
			GUI.skin.button.fontSize = DGUI.FontSizeXXLarge;
			GUI.skin.box.fontSize = DGUI.FontSizeXXLarge;
			
			if(isShopOn)
			{
				GUI.Box(mainContainerBox, string.Empty);
				GUI.skin.label.fontSize = DGUI.FontSize3XLarge;
				GUI.Label(coinsLabel, "©" + LevelManager.instance.coins.ToString());
				GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
				
				// The grid is given last pass's value, so any difference in the result means the
				// player clicked the other slot. ModifyShop then swaps the lists and equips that
				// slot's equipped weapon.
				buySlot = GUI.SelectionGrid(weaponSelectionGrid, buySlotPrev, buySlotNames, 2);
				if(buySlot != buySlotPrev) ModifyShop();
				buySlotPrev = buySlot;
				
				GUI.Box(currentlyEquippedBox, "CURRENTLY EQUIPPED");
				GUI.skin.label.alignment = TextAnchor.MiddleRight;
				// The weapon's Texture value indexes the active slot's texture array, so the
				// textures must line up with the shop list.
				GUI.Label(equippedWeaponLabel, shopTextures[shopWeapons[shopEquippedIndex].Texture]);
				GUI.skin.label.alignment = TextAnchor.UpperRight;
				// Shows bulletsLeft/ammo for the weapon the player is holding now.
				GUI.Label(currentAmmoLabel, LevelManager.instance.playerWeapons.CurrentWeaponBehaviorComponent.bulletsLeft.ToString() + "/" +LevelManager.instance.playerWeapons.CurrentWeaponBehaviorComponent.ammo.ToString());
				GUI.skin.label.alignment = TextAnchor.UpperLeft;
				GUI.Label(equippedDamageLabel, "Damage");
				
				GUI.DrawTexture(equippedDamageProgressBarBg, progressBarBg);
				// Two layers are drawn over the background: the "possible" bar is sized to
				// DamageMax over MaxDamage, and the bar above it to the current Damage. For
				// example, with GridWidth 20 and ratios 0.6 and 0.3, the bars are 60 and 30 pixels
				// wide out of 100.
				equippedDamageProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopEquippedIndex].DamageMax / LevelManager.instance.weaponAttributes.MaxDamage);
				GUI.DrawTexture(equippedDamageProgressBar, progressBarPossible);
				equippedDamageProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopEquippedIndex].Damage / LevelManager.instance.weaponAttributes.MaxDamage);
				GUI.DrawTexture(equippedDamageProgressBar, progressBar);
				
				// Upgrade and ammo buttons use a smaller font, and the arrow buttons raise it
				// again later.
				GUI.skin.button.fontSize = DGUI.FontSizeXLarge;
				if(shopWeapons[shopEquippedIndex].IsDamageUpgradeable)
				{
					// An unaffordable upgrade is drawn disabled. GUI.enabled is set back to true
					// afterwards so that later controls are not greyed out.
					if(!LevelManager.instance.CanPlayerBuy(shopWeapons[shopEquippedIndex].DamageUpgradePrice)) GUI.enabled = false;
					if(GUI.Button(damageUpgradeButton, "(+) ©" + shopWeapons[shopEquippedIndex].DamageUpgradePrice)) UpgradeWeapon(shopEquippedIndex, UpgradeType.Damage, shopWeapons[shopEquippedIndex].DamageUpgradePrice);
					GUI.enabled = true;
				}
				else
				{
					// A stat that cannot be upgraded shows a disabled "Full" button in the same
					// spot.
					GUI.enabled = false;
					GUI.Button(damageUpgradeButton, "Full");
					GUI.enabled = true;
				}
			
				GUI.Label(equippedClipSizeLabel, "Clip Size");
			
				GUI.DrawTexture(equippedClipSizeProgressBarBg, progressBarBg);
				equippedClipSizeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopEquippedIndex].ClipSizeMax / LevelManager.instance.weaponAttributes.MaxClipSize);
				GUI.DrawTexture(equippedClipSizeProgressBar, progressBarPossible);
				equippedClipSizeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopEquippedIndex].ClipSize / LevelManager.instance.weaponAttributes.MaxClipSize);
				GUI.DrawTexture(equippedClipSizeProgressBar, progressBar);
			
				if(shopWeapons[shopEquippedIndex].IsClipSizeUpgradeable)
				{
					if(!LevelManager.instance.CanPlayerBuy(shopWeapons[shopEquippedIndex].ClipSizeUpgradePrice)) GUI.enabled = false;
					if(GUI.Button(clipSizeUpgradeButton, "(+) ©" + shopWeapons[shopEquippedIndex].ClipSizeUpgradePrice)) UpgradeWeapon(shopEquippedIndex, UpgradeType.ClipSize, shopWeapons[shopEquippedIndex].ClipSizeUpgradePrice);
					GUI.enabled = true;
				}
				else
				{
					GUI.enabled = false;
					GUI.Button(clipSizeUpgradeButton, "Full");
					GUI.enabled = true;
				}
			
				GUI.Label(equippedRangeLabel, "Range");
			
				GUI.DrawTexture(equippedRangeProgressBarBg, progressBarBg);
				equippedRangeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopEquippedIndex].RangeMax / LevelManager.instance.weaponAttributes.MaxRange);
				GUI.DrawTexture(equippedRangeProgressBar, progressBarPossible);
				equippedRangeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopEquippedIndex].Range / LevelManager.instance.weaponAttributes.MaxRange);
				GUI.DrawTexture(equippedRangeProgressBar, progressBar);
			
				if(shopWeapons[shopEquippedIndex].IsRangeUpgradeable)
				{
					if(!LevelManager.instance.CanPlayerBuy(shopWeapons[shopEquippedIndex].RangeUpgradePrice)) GUI.enabled = false;
					if(GUI.Button(rangeUpgradeButton, "(+) ©" + shopWeapons[shopEquippedIndex].RangeUpgradePrice)) UpgradeWeapon(shopEquippedIndex, UpgradeType.Range, shopWeapons[shopEquippedIndex].RangeUpgradePrice);
					GUI.enabled = true;
				}
				else
				{
					GUI.enabled = false;
					GUI.Button(rangeUpgradeButton, "Full");
					GUI.enabled = true;
				}
				
				// Disabled when the clip price is unaffordable or the carry cap is reached. In the
				// second case the button also reads "Ammo Full" and its click is ignored.
				if(!LevelManager.instance.CanPlayerBuy(shopWeapons[shopEquippedIndex].AmmoClipPrice) || !CanCarryAmmo(shopEquippedIndex)) GUI.enabled = false;
				if(CanCarryAmmo(shopEquippedIndex))
				{
					if(GUI.Button(buyAmmoButton, "Buy Ammo: ©" + shopWeapons[shopEquippedIndex].AmmoClipPrice)) BuyAmmo(shopEquippedIndex, shopWeapons[shopEquippedIndex].AmmoClipPrice, shopWeapons[shopEquippedIndex].ClipSize);
				}
				else GUI.Button(buyAmmoButton, "Ammo Full");
				GUI.enabled = true;
			
				// The right panel shows the browsed weapon (shopWeaponIndex), and the left panel
				// above shows the equipped one (shopEquippedIndex).
				GUI.Box(shopContainerBox, shopWeapons[shopWeaponIndex].Name);
				
				GUI.skin.label.alignment = TextAnchor.MiddleLeft;
				GUI.Label(shopWeaponTextureLabel, shopTextures[shopWeapons[shopWeaponIndex].Texture]);
				
				GUI.skin.button.fontSize = DGUI.FontSizeXXLarge;
				// buySlot 0 selects the primary cursor, and anything else the secondary.
				if(GUI.Button(previousWeaponButton, "«")) BrowseWeapons(false, buySlot == 0 ? true : false);
				if(GUI.Button(nextWeaponButton, "»")) BrowseWeapons(true, buySlot == 0 ? true : false);
				GUI.skin.button.fontSize = DGUI.FontSizeXLarge;
				
				GUI.Label(shopDamageLabel, "Damage");
				
				GUI.DrawTexture(shopDamageProgressBarBg, progressBarBg);
				shopDamageProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopWeaponIndex].DamageMax / LevelManager.instance.weaponAttributes.MaxDamage);
				GUI.DrawTexture(shopDamageProgressBar, progressBarPossible);
				shopDamageProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopWeaponIndex].Damage / LevelManager.instance.weaponAttributes.MaxDamage);
				GUI.DrawTexture(shopDamageProgressBar, progressBar);
				
				GUI.Label(shopClipSizeLabel, "Clip Size");
				
				GUI.DrawTexture(shopClipSizeProgressBarBg, progressBarBg);
				shopClipSizeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopWeaponIndex].ClipSizeMax / LevelManager.instance.weaponAttributes.MaxClipSize);
				GUI.DrawTexture(shopClipSizeProgressBar, progressBarPossible);
				shopClipSizeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopWeaponIndex].ClipSize / LevelManager.instance.weaponAttributes.MaxClipSize);
				GUI.DrawTexture(shopClipSizeProgressBar, progressBar);
			
				GUI.Label(shopRangeLabel, "Range");
			
				GUI.DrawTexture(shopRangeProgressBarBg, progressBarBg);
				shopRangeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopWeaponIndex].RangeMax / LevelManager.instance.weaponAttributes.MaxRange);
				GUI.DrawTexture(shopRangeProgressBar, progressBarPossible);
				shopRangeProgressBar.width = DGUI.GridWidth * 5 * (shopWeapons[shopWeaponIndex].Range / LevelManager.instance.weaponAttributes.MaxRange);
				GUI.DrawTexture(shopRangeProgressBar, progressBar);
			
				// Owned weapons only need equipping. Unowned ones show a buy button that is
				// disabled when unaffordable.
				if(shopWeapons[shopWeaponIndex].IsOwned)
				{
					if(GUI.Button(buyWeaponButton, "Equip Weapon")) EquipWeapon(shopWeaponIndex, buySlot == 0 ? true : false);
				}
				else
				{
					if(!LevelManager.instance.CanPlayerBuy(shopWeapons[shopWeaponIndex].Price)) GUI.enabled = false;
					if(GUI.Button(buyWeaponButton, "Buy for ©" + shopWeapons[shopWeaponIndex].Price)) BuyWeapon(shopWeaponIndex, buySlot == 0 ? true : false);
					GUI.enabled = true;
				}
				
				GUI.skin.button.fontSize = DGUI.FontSizeXXLarge;
				if(GUI.Button(closeShopButton, "CLOSE"))
				{
					isShopOn = false;
					// UpdateButtons is called after each change to isShopOn here and in
					// ToggleShop.
					LevelManager.instance.UpdateButtons();
				}
			}
		}
		else isShopOn = false;
	}
	
	/// <summary>
	/// On opening, the slot follows the weapon the player holds. ModifyShop(false) re-points the
	/// lists without re-equipping. buySlotPrev is then synced so the next draw does not see a slot
	/// change and equip a weapon.
	/// </summary>
	public void ToggleShop(bool isOn)
	{
		if(isOn)
		{
			isShopOn = true;
			LevelManager.instance.UpdateButtons();
			
			buySlot = LevelManager.instance.playerWeapons.IsPrimarySelected() ? 0 : 1;
			ModifyShop(false);
			buySlotPrev = buySlot;
		}
		else
		{
			isShopOn = false;
			LevelManager.instance.UpdateButtons();	
		}
	}
	
	/// <summary>
	/// Sets the flag only, without calling UpdateButtons.
	/// </summary>
	private void ShopActive(bool isOn)
	{
		isShopOn = isOn;
	}
	
	/// <summary>
	/// Moves the active slot's cursor one step and wraps it around. Length is added before %
	/// because C# % keeps the sign of the left operand. With 4 textures, going back from 0 gives
	/// (-1+4)%4 = 3, and going forward from 3 gives (4+4)%4 = 0. The range comes from the texture
	/// array, so that array must not be longer than the slot's weapon list, and an empty array
	/// makes % throw DivideByZeroException.
	/// </summary>
	private void BrowseWeapons(bool isNext, bool isPrimary)
	{
		if(isPrimary)
		{
			if(isNext)
			{
				++shopPrimaryWeaponIndex;
				shopPrimaryWeaponIndex = (shopPrimaryWeaponIndex + primaryWeaponTextures.Length) % primaryWeaponTextures.Length;
			}
			else
			{
				--shopPrimaryWeaponIndex;
				shopPrimaryWeaponIndex = (shopPrimaryWeaponIndex + primaryWeaponTextures.Length) % primaryWeaponTextures.Length;
			}
			// Copied into shopWeaponIndex because the drawing code reads only that field.
			shopWeaponIndex = shopPrimaryWeaponIndex;
		}
		else
		{
			if(isNext)
			{
				++shopSecondaryWeaponIndex;
				shopSecondaryWeaponIndex = (shopSecondaryWeaponIndex + secondaryWeaponTextures.Length) % secondaryWeaponTextures.Length;
			}
			else
			{
				--shopSecondaryWeaponIndex;
				shopSecondaryWeaponIndex = (shopSecondaryWeaponIndex + secondaryWeaponTextures.Length) % secondaryWeaponTextures.Length;
			}
			shopWeaponIndex = shopSecondaryWeaponIndex;
		}
	}
	
	/// <summary>
	/// Subtracts the price without checking it. The only affordability check is OnDGUI disabling
	/// the buy button through CanPlayerBuy. Equipping comes before the coin save, and EquipWeapon
	/// also calls ModifyShop, so the left panel updates at once.
	/// </summary>
	private void BuyWeapon(int shopIndex, bool isPrimary)
	{
		LevelManager.instance.coins -= shopWeapons[shopIndex].Price;
		shopWeapons[shopIndex].IsOwned = true;
		EquipWeapon(shopIndex, isPrimary);
		PlayerPrefs.SetInt("Coins", LevelManager.instance.coins);
		
		// These keys have just been written by EquipWeapon with the same values.
		if(isPrimary)
		{
			PlayerPrefs.SetInt("EquippedPrimaryShopIndex", shopIndex);
			PlayerPrefs.SetInt("EquippedPrimaryWeaponsIndex", shopWeapons[shopIndex].WeaponArrayIndex);
		}
		else
		{
			PlayerPrefs.SetInt("EquippedSecondaryShopIndex", shopIndex);
			PlayerPrefs.SetInt("EquippedSecondaryWeaponsIndex", shopWeapons[shopIndex].WeaponArrayIndex);
		}	
		
		LevelManager.PlayClipAtPoint(buySoundFX, Camera.main.transform.position, 1f);
		LevelManager.instance.weaponAttributes.Save();
	}
	
	/// <summary>
	/// EquipNewWeapon receives the new weapon's array index and that of the slot's previously
	/// equipped weapon. For that reason it must run before equippedPrimaryShopIndex or
	/// equippedSecondaryShopIndex is overwritten.
	/// </summary>
	private void EquipWeapon(int shopIndex, bool isPrimary, bool isFromModifyShop = false)
	{
		if(isPrimary)
		{
			LevelManager.instance.playerWeapons.EquipNewWeapon(shopWeapons[shopIndex].WeaponArrayIndex, shopWeapons[equippedPrimaryShopIndex].WeaponArrayIndex, true);
			equippedPrimaryShopIndex = shopIndex;
			PlayerPrefs.SetInt("EquippedPrimaryShopIndex", equippedPrimaryShopIndex);
			PlayerPrefs.SetInt("EquippedPrimaryWeaponsIndex", shopWeapons[shopIndex].WeaponArrayIndex);
		}
		else
		{
			LevelManager.instance.playerWeapons.EquipNewWeapon(shopWeapons[shopIndex].WeaponArrayIndex, shopWeapons[equippedSecondaryShopIndex].WeaponArrayIndex, false);
			equippedSecondaryShopIndex = shopIndex;
			PlayerPrefs.SetInt("EquippedSecondaryShopIndex", equippedSecondaryShopIndex);
			PlayerPrefs.SetInt("EquippedSecondaryWeaponsIndex", shopWeapons[shopIndex].WeaponArrayIndex);
		}
		// ModifyShop calls back into this method with isFromModifyShop true, and this guard stops
		// that from becoming a loop.
		if(!isFromModifyShop) ModifyShop();
	}
	
	/// <summary>
	/// Checks the carry cap again, then charges the price truncated to int and adds one clip of
	/// ammo, ClipSize truncated to int, to the weapon at that array index.
	/// </summary>
	private void BuyAmmo(int shopIndex, float price, float ammoAmount)
	{
		if(CanCarryAmmo(shopIndex))
		{
			LevelManager.instance.coins -= (int)price;
			LevelManager.instance.playerWeapons.AddAmmo(shopWeapons[shopIndex].WeaponArrayIndex, (int)shopWeapons[shopIndex].ClipSize);
			LevelManager.PlayClipAtPoint(buyAmmoSoundFX, Camera.main.transform.position, 1f);
			PlayerPrefs.SetInt("Coins", LevelManager.instance.coins);
		}
	}
	
	private void UpgradeWeapon(int shopIndex, UpgradeType upgradeType, float price)
	{
		LevelManager.instance.coins -= (int)price;
		// The attribute's Upgrade returns a modifier, and the same modifier is applied to the live
		// WeaponBehavior found through WeaponArrayIndex. This keeps the stored stats and the
		// in-game weapon in step.
		float upgradeModifier = shopWeapons[shopIndex].Upgrade(upgradeType);
		LevelManager.instance.playerWeapons.weaponOrder[shopWeapons[shopIndex].WeaponArrayIndex].GetComponent<WeaponBehavior>().Upgrade(upgradeType, upgradeModifier);
		LevelManager.instance.weaponAttributes.Save();
		LevelManager.PlayClipAtPoint(buySoundFX, Camera.main.transform.position, 1f);
		PlayerPrefs.SetInt("Coins", LevelManager.instance.coins);
	}
	
	/// <summary>
	/// Re-points the shared list, cursor, textures and equipped index to the slot in buySlot.
	/// Equipping is on by default, for slot switches from the grid. ToggleShop passes false so that
	/// opening the shop only changes what is displayed.
	/// </summary>
	private void ModifyShop(bool equipWeapon = true)
	{
		if(buySlot == 0)
		{
			shopWeapons = LevelManager.instance.weaponAttributes.PrimaryWeapons;
			shopWeaponIndex = shopPrimaryWeaponIndex;
			shopTextures = primaryWeaponTextures;
			shopEquippedIndex = equippedPrimaryShopIndex;
			if(equipWeapon) EquipWeapon(shopEquippedIndex, true, true);
		}
		else
		{
			shopWeapons = LevelManager.instance.weaponAttributes.SecondaryWeapons;
			shopWeaponIndex = shopSecondaryWeaponIndex;
			shopTextures = secondaryWeaponTextures;
			shopEquippedIndex = equippedSecondaryShopIndex;
			if(equipWeapon) EquipWeapon(shopEquippedIndex, false, true);
		}
	}
	
	private bool CanCarryAmmo(int shopIndex)
	{
		// The cap is ten clips of the given weapon, times one more for each full ten waves. With
		// ClipSize 30 at wave 25, FloorToInt(2.5) is 2, so the cap is 10*30*3 = 900, and an ammo
		// count of 899 still allows buying. The ammo compared is that of the weapon currently
		// held.
		return LevelManager.instance.playerWeapons.CurrentWeaponBehaviorComponent.ammo < 10 * (int)shopWeapons[shopIndex].ClipSize * (Mathf.FloorToInt(LevelManager.instance.currentWave / 10f) + 1);	
	}
}
