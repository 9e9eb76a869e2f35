/*
 * Defines the read-only shape a character exposes, plus a contract for a static factory that turns
 * a Character into a serializable subtype.
 */
using System.Collections.Generic;

namespace Soldenia.ReadWriteScript.Core;

public interface ICharacter
{
	public string Id { get; }
	public string Edition { get; }
	public string Name { get; }
	public string FirstNightReminder { get; }
	public string OtherNightReminder { get; }
	public double? FirstNight { get; }
	public double? OtherNight { get; }
	public TeamEnum? Team { get; }
	public bool? Setup { get; }
	public string Ability { get; }
	public string Flavor { get; }
	public SortType SortInfo { get; }
	public AmyType? AmyInfo { get; }
	public bool? IsPublicAction { get; }
	public IReadOnlyList<string> Image { get; }
}
/// <summary>
/// Static abstract, so callers reach FromCharacterBase only through a generic type parameter that
/// is constrained to this interface.
/// </summary>
public interface ISerializeableCharacter<out T> where T: Character
{
	public static abstract T FromCharacterBase(Character b);
}
