using System;

namespace Soldenia.ReadWriteScript.Core.Special;

public interface IGlobal
{
	public GlobalEnum? Global { get; set; }
}
public interface IIntegerValue
{
	public int Value { get; set; }
}
public interface IStringValue
{
	public string Value { get; set; }
}
public interface ITimeOfDay
{
	/// <summary>
	/// Null is kept separate from TimeOfDay.None.
	/// </summary>
	public TimeOfDay? Time { get; set; }
}
[Flags]
public enum TimeOfDay
{
    None = 0,
    Pregame = 1 << 0,
    FirstNight = 1 << 1,
    FirstDay = 1 << 2,
    OtherNight = 1 << 3,
    OtherDay = 1 << 4,
    /// <summary>
    /// Day is 20, Night is 10 and All is 31. HasFlag(Day) is true only when both day bits are set.
    /// </summary>
    Day = OtherDay | FirstDay,
    Night = OtherNight | FirstNight,
    All = Day | Night | Pregame
}
/// <summary>
/// A rule that carries no value, time or scope.
/// </summary>
public interface IFlag
{
}
/// <summary>
/// A rule that signals a value to a card or a player.
/// </summary>
public interface ISignal
{
}
