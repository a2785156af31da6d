public enum GameMode
{
	Survival = 0,
	Deathmatch = 1,
	TeamDeathmatch = 2,
	CaptureTheFlag = 3,
	ZombieInfection = 4,
	HostageRescue = 5,
	Elimination = 6,
	FFA = 7,
	SimpleDeathmatch = 8
}

public enum LevelState
{
	None,
	WaitingForPlayers,
	WarmUp,
	PlayingWave,
	BetweenWaves,
	Paused,
	End
}

public enum PlayerState
{
	Alive,
	Invulnerable,
	Spectating,
	Dead,
	End,
	Disconnect
}

public enum Team : byte
{
	None = 0,
	Red = 1,
	Blue = 2,
	Random = 3
}

// Keys of a player's entry in PlayerData.parameters, synced to the other clients.
public enum PlayerParams
{
	ID,
	name,
	team,
	ready,
	outfit,
	flag,
	kills,
	deaths,
	busy,
	alive,
	isInvulneranble,
	ping
}

// Level values the master sends to the other clients.
public enum RoomParams
{
	LevelState,
	StateRemainingTime,
	WinsRed,
	WinsBlue,
	CurrentWave
}

public enum RadarPointType
{
	Enemy,
	Friendly,
	BlueFlag,
	RedFlag,
	Hostage,
	Player,
	RescueZone
}

public enum UpgradeType
{
	Damage,
	ClipSize,
	Range
}

public enum BarrierSoundFX
{
	Drop,
	Hit,
	Restore
}

public enum RepairState
{
	Idle
}

public enum InputEvent
{
	Down,
	Up,
	On,
	Canceled
}
