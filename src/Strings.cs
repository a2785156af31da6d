/// <summary>
/// Shared position for constant strings we use.
/// </summary>
public class Strings
{
    #region Game Levels
    // Level to load for startup, menu...
    public const string LevelToBeLoaded = "LevelToBeLoaded";
    // Menu level
    public const string MenuLevel = "menu";
    // Loading level
    public const string LoadingLevel = "loading";
    // Main game level
    public const string AsyncLevel = "level";
    // Customize level
    public const string CustomizeLevel = "customize";

    #endregion

    #region Game Modes
    // Game modes
    public const string ModeSurvival = "mode_survival";
    /// <summary>
    /// Each mode id is a compile-time const, so comparisons against these values are exact and
    /// case-sensitive. Any value already stored or sent elsewhere must keep its exact text, or old
    /// copies will no longer equal it.
    /// </summary>
    public const string ModeCaptureTheFlag = "mode_capture_the_flag";
    public const string ModeDeathmatch = "mode_deathmatch";
    public const string ModeTeamDeathmatch = "mode_team_deathmatch";
    public const string ModeHostageRescue = "mode_hostage_rescue";
    public const string ModeZombieInfection = "mode_zombie_infection";
    #endregion

    #region Photon
    // Application ID for PhotonNetwork
    public const string PhotonNetworkAppId = "YOUR_PHOTON_APP_ID";
    #endregion

    #region PlayerPrefs
    // PlayerPrefs Keys

    // outfit names for players
    public static readonly string[] PKeyOutfits = new string[]
    {
        "OutfitDefault",
        "OutfitBlue",
        "OutfitBlueDigital",
        "OutfitBlueUrban",
        "OutfitDigital",
        "OutfitGreen",
        "OutfitGreenDark",
        "OutfitGreenDigital",
        "OutfitGreenLight",
        "OutfitRed",
        "OutfitUrban"
    };

    // Player selections for weapons and weapon upgrades
    public const string PKeyEquippedPrimaryShopIndex = "EquippedPrimaryShopIndex";
    /// <summary>
    /// Shop index and weapons index have separate keys for both the primary and the secondary slot,
    /// so each slot's selection is saved as two values, four keys in all.
    /// </summary>
    public const string PKeyEquippedPrimaryWeaponsIndex = "EquippedPrimaryWeaponsIndex";
    public const string PKeyEquippedSecondaryShopIndex = "EquippedSecondaryShopIndex";
    public const string PKeyEquippedSecondaryWeaponsIndex = "EquippedSecondaryWeaponsIndex";
    /// <summary>
    /// The key text, not the constant name, locates a saved value. Renaming a constant is harmless,
    /// but changing its string makes earlier saves unreachable under the new key.
    /// </summary>
    public const string PKeyCoins = "Coins";
    public const string PKeyExperiencePoints = "ExperiencePoints";

    // Mode selection in main menu
    public const string PKeyIsSinglePlayer = "IsSinglePlayer";

    // Purchase and items
    public const string PKeyRemoveAds = "RemoveAds";
    public const string PKeyDoubleScore = "DoubleScore";
    /// <summary>
    /// The stored key text is InstaRevive, not the constant name spelled out. Anything that reads
    /// this entry must use that exact string.
    /// </summary>
    public const string PKeyInstantRevive = "InstaRevive";
    public const string PKeyHealthPack = "HealthPack";
    public const string PKeyArmor = "Armor";
    public const string PKeyPiercingBullet = "PiercingBullet";
    public const string PKeyLastAdShown = "LastAdShown";
    public const string PKeyCoinToGive = "CoinToGive";
    // Notification 
    public const string PKeyNotificationID = "NotificationID";
    public const string PKeyLastNotification = "LastNotification";
    // Single player 
    public const string PKeyMaxWave = "MaxWave";
    /// <summary>
    /// The stored text is StartMaxWave, which differs from the constant name. Match the string, not
    /// the name, when looking the value up.
    /// </summary>
    public const string PKeyStartAtMaxWave = "StartMaxWave";

    public const string PKeySelectedOutfit = "SelectedOutfit";

    public const string PKeyFlag = "Flag";
    /// <summary>
    /// Both values are plain keys like the rest of this region, so their text must stay the same
    /// for values saved under them to be found again.
    /// </summary>
    public const string PKeyGameMode = "GameMode";

    public const string PKeyBuyOutfit = "BuyOutfit";
    #endregion

    #region Unity Tags
    // Object Tags
    public const string TagZombie = "Zombie";
    /// <summary>
    /// These values must match tags defined in the Unity project's tag list, and Unity compares
    /// tags case-sensitively, so Player and player are different tags.
    /// </summary>
    public const string TagPlayer = "Player";
    public const string TagPlayerContainer = "PlayerContainer";
    public const string TagBreakTrigger = "BreakTrigger";
    public const string TagRepairTrigger = "RepairTrigger";
    public const string TagFirstAidKit = "FirstAidKit";
    #endregion

    #region Animation Parameters
    // Animation Parameters

    public const string AnimParamRipOff = "ripoff";
    /// <summary>
    /// Animator parameter names are matched exactly and case-sensitively, so these lowercase values
    /// must equal the parameter names set up in the controller.
    /// </summary>
    public const string AnimParamAttack = "attack";
    public const string AnimParamState = "state";
    public const string AnimParamDeath = "death";
    public const string AnimParamReaction = "reaction";
    #endregion

    #region Options
    // Options
    public const string OptIsSoundOn = "IsSoundOn";
    /// <summary>
    /// The option keys and the JKey entries below share one region. Each JKey value repeats its
    /// constant name word for word, unlike several of the purchase keys above.
    /// </summary>
    public const string OptIsMusicOn = "IsMusicOn";
    public const string OptIsJoystickOn = "IsJoystickOn";
    public const string OptSensitivity = "Sensitivity";
    public const string OptGraphicsSetting = "GraphicsSetting";
    public const string OptPlayerName = "PlayerName";
    public const string JKeyFire = "JKeyFire";
    public const string JKeyReload = "JKeyReload";
    public const string JKeySwitch = "JKeySwitch";
    public const string JKeyEscape = "JKeyEscape";
    public const string JKeyRepair = "JKeyRepair";
    #endregion

    #region Notification IDs
    /// <summary>
    /// There are five identifiers, one for each delay from one day to one month. Each value is the
    /// constant name without its ID suffix.
    /// </summary>
    public const string NotificationOneDayID = "NotificationOneDay";
    public const string NotificationThreeDaysID = "NotificationThreeDays";
    public const string NotificationOneWeekID = "NotificationOneWeek";
    public const string NotificationTwoWeeksID = "NotificationTwoWeeks";
    public const string NotificationOneMonthID = "NotificationOneMonth";

    /// <summary>
    /// There are ten titles in a static readonly array. The field itself cannot be reassigned, but
    /// any element can still be overwritten at runtime, because arrays are mutable.
    /// </summary>
    public static readonly string[] NotificationTitles = new string[] {
        "Zombies missed your bullets!",
        "Zombies overran the city! We need you!",
        "Walking deads invaded the city!",
        "Zombie plague wiped out your friends!",
        "Join your friends making a last stand!",
        "Zombies are rising! Gear up and fight!",
        "Fight against zombies is still going on!",
        "Your beloved city is in ruins!",
        "Your friends are under attack!",
        "Get yourself together and start killing!"
    };
    #endregion

    #region boss zombies
    // Zombie prefab names
    public static readonly string[] ZombiePrefabNames = new string[]
    {
        "ZombieDerrick",
        "ZombieFuz",
        "ZombieGirlScout",
        "ZombieGirlZombie",
        "ZombieJill",
        "ZombieMortimer",
        "ZombieRockstar",
        "ZombieSurvivor",
        "ZombieYaku",
        "ZombieZombie" 
    };

    /// <summary>
    /// The two boss names are kept apart from the ten regular ones, so each pool can be picked from
    /// on its own. A name only resolves if it matches its prefab asset exactly.
    /// </summary>
    public static readonly string[] ZombieBossPrefabNames = new string[]
    {
        "ZombieAlien",
        "ZombieMutant"
    };
    #endregion

    #region Animation
    // Animations
    public const string AnimNameAttack = "zombie_attack_2";
    /// <summary>
    /// Base Layer is the name Unity gives the default Animator layer. Joined with the state name
    /// above, it forms a full state path such as Base Layer.zombie_attack_2.
    /// </summary>
    public const string AnimLayerBase = "Base Layer";
    #endregion

    #region Hint Texts
    /// <summary>
    /// There are twenty-one hint lines. Any index chosen for this array must stay below
    /// Hints.Length, which changes as lines are added or removed.
    /// </summary>
    public static readonly string[] Hints = new string[]
    {
        "Watch a video to revive",
        "Don't forget to buy ammo!",
        "Repair barriers to earn credits",
        "Buy Health Pack to heal yourself",
        "Watch a video to earn free credits",
        "Repair barriers to keep zombies out",
        "Disable audio for better performance",
        "Press >> button to fast forward breaks",
        "Zombies get more powerful on each wave",
        "Buy Double Score to earn double credits",
        "You can set look sensitivity from options",
        "Buy Instant Revive Pack to revive instantly",
        "Use a joystick for better gaming experience",
        "Check your connection quality for Co-op Play",
        "Upgrade your weapons to kill powerful zombies",
        "Shoot zombies in the head to kill them faster",
        "Kill zombies in the air to get double credits",
        "Switch to your weapon when you are out of ammo",
        "Lower graphics settings for better performance",
        "Check updates frequently to get new game modes",
        "You can't join waves higher than your XP level"
    };
    #endregion

    #region Ads
    // Ads 
    public const string adcolonyAndroidAppId = "YOUR_ADCOLONY_ANDROID_APP_ID";
    public const string adcolonyIOSAppId = "";
    public const string adcolonyAndroidVideoId = "YOUR_ADCOLONY_ANDROID_VIDEO_ZONE_ID";
    public const string adcolonyIOSVideoId = "";
    public const string adcolonyAndroidRewardId = "YOUR_ADCOLONY_ANDROID_REWARD_ZONE_ID";
    public const string adcolonyIOSRewardId = "";
    /// <summary>
    /// The AdMob ids are split into banner and interstitial units for each platform, four constants
    /// in all, while the AdColony ids above pair Android and iOS versions of the same id.
    /// </summary>
    public const string admobAndroidBannerId = "YOUR_ADMOB_ANDROID_BANNER_ID";
    public const string admobAndroidInterstitialId = "YOUR_ADMOB_ANDROID_INTERSTITIAL_ID";
    public const string admobIOSBannerId = "YOUR_ADMOB_IOS_BANNER_ID";
    public const string admobIOSInterstitialId = "YOUR_ADMOB_IOS_INTERSTITIAL_ID";
    public const string heyzapAppId = "YOUR_HEYZAP_APP_ID";
    #endregion
}
