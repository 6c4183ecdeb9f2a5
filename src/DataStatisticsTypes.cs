/// <summary>
/// The kinds of values that the analytics reports carry.
/// </summary>
public enum MoneyType {
	Gold,
	Diamond,
}

namespace LevelStateMechine {
	// A wave of the level's enemies: born, or all dead.
	public enum EnemyBatchState {
		Born,
		Death,
	}
}

public enum PvpState {
	Enter,
	Win,
	Lose,
}

public enum ChapterState {
	Enter,
	Win,
	Lose,
	Quit,
}

public enum ChangeType {
	None,
	BuyGun,
	StrenghtGun,
	RisingGun,
}

public enum ObtainType {
	None,
	Buy,
	Reward,
}

public enum BuyPointType {
	Non,
	Shop,
	Battle,
}

public enum StrenghtType {
	Gold,
	Diamond,
}

public enum LevelType {
	Level_Normal_Type,
	Level_Endless_Type,
	Level_Guard_Type,
	Level_Boss_type,
	Level_Weapon_Master,
	Level_Field_Type,
	Level_Treasure_Type,
	Level_PVP_Type,
	Level_Team_Type,
	Level_GunKing_type,
	Level_Melee_type,
	Level_Escape_Type,
}

public enum ClearanceType {
	Win,
	Lose,
}
