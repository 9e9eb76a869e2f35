/*
 * Declares the enums that give a character its sort category and its team, together with the text
 * each member takes in serialized data. The EnumMember attributes from
 * System.Runtime.Serialization set that text, so the C# member names can differ from the data.
 * Each underlying integer follows declaration order from zero. Inserting or moving a member
 * therefore changes the number stored for every member after it.
 */
using System.Runtime.Serialization;

namespace Soldenia.ReadWriteScript.Core;

/// <summary>
/// The bare entries You, When, If, All and The each come after the longer phrases that begin with
/// them. For example, "If You Die" and "If You" both precede "If". Keep that order when adding a
/// phrase, because position is also the stored number.
/// </summary>
public enum SortType
{
	[EnumMember(Value = "None")] None,
	[EnumMember(Value = "You Start Knowing")] YouStartKnowing,
	[EnumMember(Value = "At Night")] AtNight,
	[EnumMember(Value = "Each Dusk After")] EachDuskAfter,
	[EnumMember(Value = "Each Night")] EachNight,
	[EnumMember(Value = "Each Night After")] EachNightAfter,
	[EnumMember(Value = "Each Day")] EachDay,
	[EnumMember(Value = "Once Per Game At Night")] OncePerGameAtNight,
	[EnumMember(Value = "Once Per Game At Night After")] OncePerGameAtNightAfter,
	[EnumMember(Value = "Once Per Game During The Day")] OncePerGameDuringTheDay,
	[EnumMember(Value = "Once Per Game")] OncePerGame,
	[EnumMember(Value = "On Your First Night")] OnYourFirstNight,
	[EnumMember(Value = "On Your First Day")] OnYourFirstDay,
	[EnumMember(Value = "You Think")] YouThink,
	[EnumMember(Value = "You Are")] YouAre,
	[EnumMember(Value = "You Have")] YouHave,
	[EnumMember(Value = "You Do Not Know")] YouDoNotKnow,
	[EnumMember(Value = "You Might")] YouMight,
	[EnumMember(Value = "You")] You,
	[EnumMember(Value = "When You Die")] WhenYouDie,
	[EnumMember(Value = "When You Learn That You Died")] WhenYouLearnThatYouDied,
	[EnumMember(Value = "When")] When,
	[EnumMember(Value = "If You Die")] IfYouDie,
	[EnumMember(Value = "If You Died")] IfYouDied,
	[EnumMember(Value = "If You Are Mad")] IfYouAreMad,
	[EnumMember(Value = "If You")] IfYou,
	[EnumMember(Value = "If The Demon Dies")] IfTheDemonDies,
	[EnumMember(Value = "If The Demon Kills")] IfTheDemonKills,
	[EnumMember(Value = "If The Demon")] IfTheDemon,
	[EnumMember(Value = "If Both")] IfBoth,
	[EnumMember(Value = "If There Are 5 Or More Players Alive")] IfThereAre5OrMorePlayersAlive,
	[EnumMember(Value = "If")] If,
	[EnumMember(Value = "All Players")] AllPlayers,
	[EnumMember(Value = "All")] All,
	[EnumMember(Value = "The First Time")] TheFirstTime,
	[EnumMember(Value = "The")] The,
	[EnumMember(Value = "Good")] Good,
	[EnumMember(Value = "Evil")] Evil,
	[EnumMember(Value = "Players")] Players,
	[EnumMember(Value = "Minions")] Minions,
	[EnumMember(Value = "Other")] Other
}

/// <summary>
/// Serialized names are lowercase, as in "townsfolk", while the members are PascalCase. Special is
/// member zero, so an unset TeamEnum reads Special, which is why ICharacter exposes Team as
/// nullable.
/// </summary>
public enum TeamEnum
{
	[EnumMember(Value = "special")] Special,
	[EnumMember(Value = "townsfolk")] Townsfolk,
	[EnumMember(Value = "outsider")] Outsider,
	[EnumMember(Value = "minion")] Minion,
	[EnumMember(Value = "demon")] Demon,
	[EnumMember(Value = "fabled")] Fabled,
	[EnumMember(Value = "traveller")] Traveller,
	[EnumMember(Value = "unofficial")] Unofficial
}
