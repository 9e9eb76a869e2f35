/*
 * Declares AmyType, timing categories from None through Other, with None as zero.
 */
namespace Soldenia.ReadWriteScript.Core;

public enum AmyType
{
	None,
	FirstNight,
	EveryNight,
	EveryNightAfter,
	DuringTheDay,
	OncePerGame,
	Other
}
