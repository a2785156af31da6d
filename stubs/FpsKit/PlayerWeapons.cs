// Stand-in for the FPS kit's PlayerWeapons: the weapons in weaponOrder, which one is selected, and the two
// carried slots (primary, secondary) as indices into weaponOrder. Only the selected weapon's object is active.
using UnityEngine;

public class PlayerWeapons : MonoBehaviour
{
	public GameObject[] weaponOrder = new GameObject[0];
	public int currentWeapon;
	public int primaryWeapon = -1;
	public int secondaryWeapon = -1;

	public WeaponBehavior CurrentWeaponBehaviorComponent
	{
		get { return currentWeapon >= 0 && currentWeapon < weaponOrder.Length && weaponOrder[currentWeapon] != null ? weaponOrder[currentWeapon].GetComponent<WeaponBehavior>() : null; }
	}

	// The game stores the equipped weapons (ShopManager); the player starts with them in hand.
	void Start()
	{
		primaryWeapon = PlayerPrefs.GetInt("EquippedPrimaryWeaponsIndex", primaryWeapon);
		secondaryWeapon = PlayerPrefs.GetInt("EquippedSecondaryWeaponsIndex", secondaryWeapon);
		Select(primaryWeapon);
	}

	public bool IsPrimarySelected() { return currentWeapon == primaryWeapon; }

	// The slot (primary or secondary) that held oldIndex now holds newIndex, which is selected.
	public void EquipNewWeapon(int newIndex, int oldIndex, bool primary)
	{
		if (primary) primaryWeapon = newIndex;
		else secondaryWeapon = newIndex;
		Select(newIndex);
	}

	public void AddAmmo(int index, int amount) { weaponOrder[index].GetComponent<WeaponBehavior>().ammo += amount; }

	// Drops both carried weapons: both slots fall back to the melee weapon at index 0, which is selected.
	public void DropWeapons()
	{
		primaryWeapon = secondaryWeapon = 0;
		Select(0);
	}

	void Select(int index)
	{
		currentWeapon = index;
		for (int i = 0; i < weaponOrder.Length; i++)
			if (weaponOrder[i] != null) weaponOrder[i].SetActive(i == index);
	}
}
