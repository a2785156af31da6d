// Stand-in for the FPS kit's WeaponBehavior: one weapon's state (firing, clip, ammo) and upgradable stats.
using UnityEngine;

public class WeaponBehavior : MonoBehaviour
{
	public bool shooting;
	public int bulletsLeft;
	public int ammo;
	public float damage;
	public int bulletsPerClip;
	public float range;

	// Sets the stat named by type to value.
	public void Upgrade(UpgradeType type, float value)
	{
		switch (type)
		{
			case UpgradeType.Damage: damage = value; break;
			case UpgradeType.ClipSize: bulletsPerClip = (int)value; break;
			case UpgradeType.Range: range = value; break;
		}
	}
}
