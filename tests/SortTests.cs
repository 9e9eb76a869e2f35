/*
 * Checks how an ability's opening text picks its sort type and key, how a character's sort info
 * depends on its team, and the texts each sort type prints as.
 */
using Soldenia.ReadWriteScript.Core;
using Soldenia.ReadWriteScript.Offline;

namespace Soldenia.Tests;

public class SortTests
{
    [Theory]
    [InlineData("Each night*, choose a player.", SortType.EachNightAfter, "Each night*")]
    [InlineData("if both players...", SortType.IfBoth, "If both")]
    [InlineData("Nothing matches.", SortType.Other, null)]
    public void TheLongestMatchingOpeningWins(string ability, SortType expected, string? key)
    {
        // Matching ignores letter case, so "if both" gives the key "If both"; text that matches
        // nothing gives Other and a null key.
        Assert.Equal(expected, Extensions.GetSortType(ability));
        Assert.Equal(key, Extensions.GetSortKey(ability));
    }

    [Fact]
    public void SortInfoOfACharacterFollowsItsTeam()
    {
        BotcScript script = ScriptParse.DeserializeScript("""
            [{"id":"a","name":"A","team":"demon","ability":"Each night*, choose a player."},
             {"id":"b","name":"B","team":"unofficial","ability":"Each night*, choose a player."}]
            """);

        // The same ability gives EachNightAfter for a demon but None for the team unofficial, and
        // the mutable form reports the same values.
        Assert.Equal([SortType.EachNightAfter, SortType.None], script.Characters.Select(c => c.SortInfo));
        Assert.Equal(script.Characters.Select(c => c.SortInfo), script.Characters.Select(c => c.AsMutable().SortInfo));
    }

    [Fact]
    public void SortTypesHaveTheirTexts()
    {
        Assert.Equal("You start knowing", SortType.YouStartKnowing.ToNormalString());
        Assert.Equal("If you are \"mad\"", SortType.IfYouAreMad.ToNormalString());
        Assert.Equal("Minions", SortType.Minions.ToNormalString());
        Assert.Equal("No value", SortType.None.ToNormalString());
        Assert.Equal("Once Per Game At Night After", SortType.OncePerGameAtNightAfter.ToSpacedString());
        // Every sort type has a normalized text.
        Assert.Equal(Enum.GetValues<SortType>().Length, Extensions.NormalizedSortStrings.Count);
        Assert.Equal("Each night*", Extensions.NormalizedSortStrings[SortType.EachNightAfter]);
    }
}
