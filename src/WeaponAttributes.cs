/*
 * Holds the weapon catalogue as XML-serialized objects and keeps the player's progress in a copy
 * under the persistent data path. Each WeaponAttribute has three upgrade tracks, and each track is
 * an array of levels, each with a Value and a Price, plus a current index; the damage, clip size
 * and range properties all read through that index. Load either parses a string it is given, or
 * handles the persistent file: if the file is missing it first copies the bundled weapons resource
 * there, and otherwise it calls Merge. Merge parses both the bundled and the stored text through
 * Load, carries ownership and levels over by position, and saves the result. Load then computes
 * the catalogue-wide maxima and builds the combined Weapons list.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class WeaponAttribute
{
    /// <summary>
    /// Crate weapon attribute with default values
    /// </summary>
    public WeaponAttribute()
    {
    }

    #region Shared Attributes and methods
    public string Name { get; set; }

    public int WeaponArrayIndex { get; set; }

    public bool IsOwned { get; set; }

    public int Price { get; set; }

    public int Force { get; set; }

    public int Texture { get; set; }

    public float BaseAmmoPrice { get; set; }

    /// <summary>
    /// The clip price is simply the base ammo price. It is computed on read, marked XmlIgnore, and
    /// never written to the file.
    /// </summary>
    [XmlIgnore]
    public float AmmoClipPrice { get { return BaseAmmoPrice; } }


    #region Improvable Attributes

    [XmlIgnore]
    public float Damage { get { return DamageUpgradeInfo.Current; } }

    [XmlIgnore]
    public float DamageMax { get { return DamageUpgradeInfo.DamageUpgrades[DamageLevelMax].Value; } }

    [XmlIgnore]
    public int DamageLevel { get { return DamageUpgradeInfo.DamageLevel; } set { DamageUpgradeInfo.DamageLevel = value; } }
    [XmlIgnore]
    public int DamageLevelMax { get { return DamageUpgradeInfo.DamageUpgrades.Length - 1; } }

    [XmlIgnore]
    public bool IsDamageUpgradeable { get { return DamageLevel < DamageLevelMax; } }

    /// <summary>
    /// Returns the Price of the next level, or -1 once the top level is reached. With 3 levels and
    /// DamageLevel 1 it reads level 2's Price; at level 2 it returns -1. It has no setter, so
    /// XmlSerializer leaves it out even without XmlIgnore.
    /// </summary>
    public float DamageUpgradePrice { get { return IsDamageUpgradeable ? DamageUpgradeInfo.DamageUpgrades[DamageLevel + 1].Price : -1; } }

    [XmlIgnore]
    public float ClipSize { get { return ClipSizeUpgradeInfo.Current; } }

    [XmlIgnore]
    public float ClipSizeMax { get { return ClipSizeUpgradeInfo.ClipSizeUpgrades[ClipSizeLevelMax].Value; } }

    [XmlIgnore]
    public int ClipSizeLevel { get { return ClipSizeUpgradeInfo.ClipSizeLevel; } set { ClipSizeUpgradeInfo.ClipSizeLevel = value; } }

    [XmlIgnore]
    public int ClipSizeLevelMax { get { return ClipSizeUpgradeInfo.ClipSizeUpgrades.Length - 1; } }

    [XmlIgnore]
    public bool IsClipSizeUpgradeable { get { return ClipSizeLevel < ClipSizeLevelMax; } }

    [XmlIgnore]
    public float ClipSizeUpgradePrice { get { return IsClipSizeUpgradeable ? ClipSizeUpgradeInfo.ClipSizeUpgrades[ClipSizeLevel + 1].Price : -1; } }

    [XmlIgnore]
    public float Range { get { return RangeUpgradeInfo.Current; } }

    [XmlIgnore]
    public float RangeMax { get { return RangeUpgradeInfo.RangeUpgrades[RangeLevelMax].Value; } }

    [XmlIgnore]
    public int RangeLevel { get { return RangeUpgradeInfo.RangeLevel; } set { RangeUpgradeInfo.RangeLevel = value; } }

    [XmlIgnore]
    public int RangeLevelMax { get { return RangeUpgradeInfo.RangeUpgrades.Length - 1; } }

    [XmlIgnore]
    public bool IsRangeUpgradeable { get { return RangeLevel < RangeLevelMax; } }

    [XmlIgnore]
    public float RangeUpgradePrice { get { return IsRangeUpgradeable ? RangeUpgradeInfo.RangeUpgrades[RangeLevel + 1].Price : -1; } }


    /// <summary>
    /// These three objects hold the actual serialized state, and every damage, clip size and range
    /// property above reads or writes through them. They must be non-null before any of those
    /// properties is used.
    /// </summary>
    [XmlElement("Damage")]
    public DamageUpgradeInfo DamageUpgradeInfo { get; set; }

    [XmlElement("ClipSize")]
    public ClipSizeUpgradeInfo ClipSizeUpgradeInfo { get; set; }

    [XmlElement("Range")]
    public RangeUpgradeInfo RangeUpgradeInfo { get; set; }

    #endregion

    /// <summary>
    /// Raises the chosen level by one, clamped at the top, and returns the new value. At the top
    /// level the call changes nothing and returns the same value again. It does not check price or
    /// ownership, and any other type returns 0.
    /// </summary>
    public float Upgrade(UpgradeType upgradeType)
    {
        switch (upgradeType)
        {
            case UpgradeType.Damage:
                DamageLevel = Mathf.Min(DamageUpgradeInfo.DamageLevel + 1, DamageLevelMax);
                return Damage;
            case UpgradeType.Range:
                RangeLevel = Mathf.Min(RangeUpgradeInfo.RangeLevel + 1, RangeLevelMax);
                return Range;
            case UpgradeType.ClipSize:
                ClipSizeLevel = Mathf.Min(ClipSizeUpgradeInfo.ClipSizeLevel + 1, ClipSizeLevelMax);
                return ClipSize;
            default:
                return 0;
        }
    }
    #endregion

    public override string ToString()
    {
        // The trailing newline puts each weapon on its own line when WeaponAttributes.ToString
        // joins them together.
        return Name+ ":: Texture: " + Texture + "; Price: " + Price + "; IsOwned: " + IsOwned  + "; Damage: " + Damage
               + "; Clip Size: " + ClipSize + "; Range: " + Range + "\n";
    }
}


public class DamageUpgradeInfo
{
    [XmlElement("Level")]
    public UpgradeLevel[] DamageUpgrades { get; set; }

    /// <summary>
    /// CurrentLevel is an attribute on the Damage element and indexes DamageUpgrades. It must stay
    /// within 0 to Length - 1, or Current throws.
    /// </summary>
    [XmlAttribute("CurrentLevel")]
    public int DamageLevel { get; set; }

    [XmlIgnore]
    public float Current { get { return DamageUpgrades[DamageLevel].Value; } }
}

public class ClipSizeUpgradeInfo
{
    [XmlElement("Level")]
    public UpgradeLevel[] ClipSizeUpgrades { get; set; }

    [XmlAttribute("CurrentLevel")]
    public int ClipSizeLevel { get; set; }

    [XmlIgnore]
    public float Current { get { return ClipSizeUpgrades[ClipSizeLevel].Value; } }
}

public class RangeUpgradeInfo
{
    [XmlElement("Level")]
    public UpgradeLevel[] RangeUpgrades { get; set; }

    [XmlAttribute("CurrentLevel")]
    public int RangeLevel { get; set; }

    [XmlIgnore]
    public float Current { get { return RangeUpgrades[RangeLevel].Value; } }
}

public class UpgradeLevel
{
    /// <summary>
    /// Value is the stat at this level and Price is the cost of reaching it. The upgrade price
    /// properties read the Price of the next level up.
    /// </summary>
    [XmlAttribute("Value")]
    public float Value { get; set; }
    [XmlAttribute("Price")]
    public float Price { get; set; }
}

/// <summary>
/// The Weapons list and the three maxima are XmlIgnore, so they are never read from the file. Load
/// rebuilds them after every parse.
/// </summary>
[XmlRoot("Weapons")]
public class WeaponAttributes
{
    /// <summary>
    /// XmlSerializer calls this constructor before filling the object, so a list element missing
    /// from the file leaves an empty list rather than null.
    /// </summary>
    public WeaponAttributes()
    {
        MaxDamage = 0;
        MaxClipSize = 0;
        MaxRange = 0;

        PrimaryWeapons = new List<WeaponAttribute>();
        SecondaryWeapons = new List<WeaponAttribute>();

        Weapons = new List<WeaponAttribute>();
    }

    [XmlArray("PrimaryWeapons")]
    [XmlArrayItem("Weapon")]
    public List<WeaponAttribute> PrimaryWeapons { get; set; }

    [XmlArray("SecondaryWeapons")]
    [XmlArrayItem("Weapon")]
    public List<WeaponAttribute> SecondaryWeapons { get; set; }

    [XmlIgnore]
    public List<WeaponAttribute> Weapons { get; private set; }

    [XmlIgnore]
    public float MaxDamage { get; private set; }

    [XmlIgnore]
    public float MaxClipSize { get; private set; }

    [XmlIgnore]
    public float MaxRange { get; private set; }


    public static WeaponAttributes Load(bool merge = false, string mergeContents = "")
    {
        // This new instance is only a starting value; every branch below replaces it with a
        // deserialized one.
        WeaponAttributes wa = new WeaponAttributes();
        if (merge)
        {
            // With merge set, the text comes from the caller and nothing is read from disk. Merge
            // uses this path for both of its sources, and since this branch never calls Merge, the
            // recursion stops after one level.
            wa = XMLOp.DeserializeFromString<WeaponAttributes>(mergeContents) as WeaponAttributes;
        }
        else
        {
            string fp = Path.Combine(Application.persistentDataPath, "weapons.xml");
            if (!FileTools.Exists(fp))
            {
                // On first run the bundled resource is copied out and then parsed as it is, with
                // no merge step.
                WeaponAttributes.CopyToPersistentPath();
                string contents = FileTools.Read(Path.Combine(Application.persistentDataPath, "weapons.xml"));
                wa = XMLOp.DeserializeFromString<WeaponAttributes>(contents) as WeaponAttributes;
            }
            else
            {
                // When a stored file already exists, Merge rebuilds it from the bundled data plus
                // the stored progress and saves it before returning.
                wa = Merge();
            }

        }

        int weaponSize = wa.PrimaryWeapons.Count + wa.SecondaryWeapons.Count;
        // The maxima start at 0 and take the top-level Value of every primary and secondary
        // weapon. For example, top damages of 40, 55 and 30 give MaxDamage 55. They are recomputed
        // on each Load because they are never serialized.
        for (int i = 0; i < wa.PrimaryWeapons.Count; i++)
        {
            if (wa.PrimaryWeapons[i].DamageMax > wa.MaxDamage)
            {
                wa.MaxDamage = wa.PrimaryWeapons[i].DamageMax;
            }

            if (wa.PrimaryWeapons[i].ClipSizeMax > wa.MaxClipSize)
            {
                wa.MaxClipSize = wa.PrimaryWeapons[i].ClipSizeMax;
            }

            if (wa.PrimaryWeapons[i].RangeMax > wa.MaxRange)
            {
                wa.MaxRange = wa.PrimaryWeapons[i].RangeMax;
            }

        }

        for (int i = 0; i < wa.SecondaryWeapons.Count; i++)
        {
            if (wa.SecondaryWeapons[i].DamageMax > wa.MaxDamage)
            {
                wa.MaxDamage = wa.SecondaryWeapons[i].DamageMax;
            }

            if (wa.SecondaryWeapons[i].ClipSizeMax > wa.MaxClipSize)
            {
                wa.MaxClipSize = wa.SecondaryWeapons[i].ClipSizeMax;
            }

            if (wa.SecondaryWeapons[i].RangeMax > wa.MaxRange)
            {
                wa.MaxRange = wa.SecondaryWeapons[i].RangeMax;
            }
        }

        // Weapons lists the primaries first and then the secondaries, so a secondary weapon's
        // index here is its SecondaryWeapons index plus the primary count.
        List<WeaponAttribute> allWeapons = new List<WeaponAttribute>(weaponSize);
        allWeapons.AddRange(wa.PrimaryWeapons);
        allWeapons.AddRange(wa.SecondaryWeapons);
        wa.Weapons = allWeapons;

        return wa;
    }

    public void Save()
    {
        // Writes this object over weapons.xml, including current levels and ownership but not the
        // XmlIgnore members.
        XMLOp.Serialize(this, Path.Combine(Application.persistentDataPath, "weapons.xml"));
    }

    public override string ToString()
    {
        string s = string.Empty;
        for (int i = 0; i < PrimaryWeapons.Count; i++)
        {
            s += PrimaryWeapons[i].ToString();
        }

        for (int i = 0; i < SecondaryWeapons.Count; i++)
        {
            s += SecondaryWeapons[i].ToString();
        }

        return s;
    }

    public static WeaponAttributes Merge()
    {
        string shippedContents = Resources.Load<TextAsset>("weapons").text;
        string storedContents = FileTools.Read(Path.Combine(Application.persistentDataPath, "weapons.xml"));

        // The bundled data supplies names, prices and level values; the stored data contributes
        // only ownership and current levels.
        WeaponAttributes shipped = WeaponAttributes.Load(true, shippedContents);
        WeaponAttributes stored = WeaponAttributes.Load(true, storedContents);

        // Weapons are paired by list position, not by Name. A stored entry beyond the bundled
        // count is dropped, and a bundled weapon without a stored partner keeps its bundled
        // defaults, so reordering the bundled lists would hand progress to a different weapon.
        for (int i = 0; i < shipped.PrimaryWeapons.Count; i++)
        {
            if (stored.PrimaryWeapons.Count > i)
            {
                shipped.PrimaryWeapons[i].IsOwned = stored.PrimaryWeapons[i].IsOwned;

                // Level indexes are copied as stored, so they must still fit the bundled level
                // arrays for Damage, ClipSize and Range to stay readable.
                shipped.PrimaryWeapons[i].DamageUpgradeInfo.DamageLevel = stored.PrimaryWeapons[i].DamageUpgradeInfo.DamageLevel;
                shipped.PrimaryWeapons[i].ClipSizeUpgradeInfo.ClipSizeLevel = stored.PrimaryWeapons[i].ClipSizeUpgradeInfo.ClipSizeLevel;
                shipped.PrimaryWeapons[i].RangeUpgradeInfo.RangeLevel = stored.PrimaryWeapons[i].RangeUpgradeInfo.RangeLevel;
            }
        }

        for (int i = 0; i < shipped.SecondaryWeapons.Count; i++)
        {
            if (stored.SecondaryWeapons.Count > i)
            {
                shipped.SecondaryWeapons[i].IsOwned = stored.SecondaryWeapons[i].IsOwned;

                shipped.SecondaryWeapons[i].DamageUpgradeInfo.DamageLevel = stored.SecondaryWeapons[i].DamageUpgradeInfo.DamageLevel;
                shipped.SecondaryWeapons[i].ClipSizeUpgradeInfo.ClipSizeLevel = stored.SecondaryWeapons[i].ClipSizeUpgradeInfo.ClipSizeLevel;
                shipped.SecondaryWeapons[i].RangeUpgradeInfo.RangeLevel = stored.SecondaryWeapons[i].RangeUpgradeInfo.RangeLevel;
            }
        }

        // Saving here means the persistent file holds the merged result before the outer Load
        // computes the maxima on it.
        shipped.Save();

        return shipped;
    }

    private static void CopyToPersistentPath()
    {
        string fp = Path.Combine(Application.persistentDataPath, "weapons.xml");
        // The existence check is repeated here, so a file that already exists is never
        // overwritten.
        if (!FileTools.Exists(fp))
        {
            string contents = Resources.Load<TextAsset>("weapons").text;
            FileTools.Write(fp, contents);
        }
    }
}
