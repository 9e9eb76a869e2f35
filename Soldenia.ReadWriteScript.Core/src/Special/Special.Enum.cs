/*
 * Declares GlobalEnum, with None at zero, and SpecialFeatures, whose members combine shifted bits.
 */
namespace Soldenia.ReadWriteScript.Core.Special;

public enum GlobalEnum
{
	None,
	Townsfolk,
	Outsider,
	Minion,
	Demon,
	Traveller,
	Dead
}

/// <summary>
/// Each member ORs bits into one distinct number, for example DistributeRoles 16|2|1 = 19 and
/// Pointing 32|16|2|1 = 51. Members share bits, so Pointing.HasFlag(DistributeRoles) is true, and
/// only == tells them apart.
/// </summary>
public enum SpecialFeatures
{
	None = 0,
    DistributeRoles = 1 << 4 | 1 << 1 | 1 << 0,
    GhostVotes = 1 << 5 | 1 << 1 | 1 << 0,
    Pointing = 1 << 5 | 1 << 4 | 1 << 1 | 1 << 0,
    OpenEyes = 1 << 8 | 1 << 4 | 1 << 1 | 1 << 0,
    ReplaceCharacter = 1 << 9 | 1 << 4,
    BagDisabled = 1 << 9 | 1 << 8 | 1 << 4,
    BagDuplicated = 1 << 9 | 1 << 8 | 1 << 5,
    Card = 1 << 10 | 1 << 4 | 1 << 3 | 1 << 1 | 1 << 0,
    Grimoire = 1 << 10 | 1 << 5 | 1 << 1 | 1 << 0,
    Player = 1 << 10 | 1 << 5 | 1 << 4 | 1 << 1 | 1 << 0,
    Hidden = 1 << 10 | 1 << 8 | 1 << 4,
    Multiplier = 1 << 10 | 1 << 8 | 1 << 5 | 1 << 2
}
