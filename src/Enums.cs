/*
 * Shared enums; System supplies the Flags attribute.
 */
using System;

/// <summary>
/// Values are powers of two so several power-ups combine in one value, e.g. JetPack|ArmoredSuit is
/// 12.
/// </summary>
[Flags]
public enum PowerUpLevels
{
	None = 0,
	BalletSuit = 1,
	InvisibleGauntlets = 2,
	JetPack = 4,
	ArmoredSuit = 8,
	EndlessJetpack = 16
}

public enum PUP_TYPE
{
	BalletSuit,
	InvisbleGauntlets,
	JetPack,
	Armor,
	EndlessJetpack
}

public enum MOVE_DIR
{
	NONE,
	LEFT,
	RIGHT
}

public enum HalterAxis
{
	X,
	Y
}

public enum HackedFixPosition
{
	None = 0,
	LeftOrDown,
	RightOrUp
}

public enum PoolMap
{
	Sound
}
