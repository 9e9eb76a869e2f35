/*
 * Checks the special rules. Each raw Special entry of type, name, value, time and global converts
 * to its typed ISpecial and back to an equal entry, and missing or wrong parts throw.
 * MutableAppFeatures groups a character's rules into editable fields and returns them as a list,
 * and ScopeTimes limits which scopes accept times.
 */
using System.Data;
using Soldenia.ReadWriteScript.Core;
using Soldenia.ReadWriteScript.Core.Mutable;
using Soldenia.ReadWriteScript.Core.Special;
using Soldenia.ReadWriteScript.Core.Special.Ability;
using Soldenia.ReadWriteScript.Core.Special.Player;
using Soldenia.ReadWriteScript.Core.Special.Reveal;
using Soldenia.ReadWriteScript.Core.Special.Selection;
using Soldenia.ReadWriteScript.Core.Special.Signal;
using Soldenia.ReadWriteScript.Core.Special.Vote;
using Soldenia.ReadWriteScript.Offline;
using SpecialEntry = Soldenia.ReadWriteScript.Core.Special.Special;

namespace Soldenia.Tests;

public class SpecialRuleTests
{
    /// <summary>
    /// Each row gives the raw type, name, value, time and global of one entry and the ISpecial type
    /// it must become; null means that part is absent.
    /// </summary>
    public static TheoryData<string, string, string?, string?, string?, Type> Entries => new()
    {
        { "vote", "hidden", null, null, null, typeof(Hidden) },
        { "vote", "multiplier", "3", null, null, typeof(Multiplier) },
        { "player", "open-eyes", null, "night", null, typeof(OpenEyes) },
        { "signal", "card", "2", "day", "minion", typeof(Card) },
        { "signal", "grimoire", null, "firstNight", null, typeof(Grimoire) },
        { "signal", "player", "yes", null, "dead", typeof(Player) },
        { "ability", "pointing", null, "day", null, typeof(Pointing) },
        { "ability", "ghost-votes", null, null, "townsfolk", typeof(GhostVotes) },
        { "ability", "distribute-roles", null, "pregame", null, typeof(DistributeRoles) },
        { "reveal", "replace-character", null, null, null, typeof(ReplaceCharacter) },
        { "selection", "bag-duplicate", null, null, null, typeof(BagDuplicate) },
        { "selection", "bag-disabled", null, null, null, typeof(BagDisabled) },
    };

    [Theory]
    [MemberData(nameof(Entries))]
    public void EachEntryConvertsToItsTypeAndBack(string type, string name, string? value, string? time, string? global, Type expected)
    {
        SpecialEntry entry = new() { Type = type, Name = name, Value = value, Time = time, Global = global };

        ISpecial special = entry.FromSpecial();

        Assert.IsType(expected, special);
        // A converted rule's Key is its type and name joined by a dot, for example
        // vote.multiplier.
        Assert.Equal(type + "." + name, special.Key);
        Assert.Equal(entry, special.ToSpecial());
    }

    [Fact]
    public void WrongOrMissingPartsThrow()
    {
        // An unknown name fails the cast, and an explicit cast throws InvalidDataException when
        // type or name does not match. A rule missing the value or time it needs throws
        // NoNullAllowedException, and a non-numeric multiplier fails the cast.
        Assert.Throws<InvalidCastException>(() => new SpecialEntry { Type = "vote", Name = "nothing" }.FromSpecial());
        Assert.Throws<InvalidDataException>(() => (Hidden)new SpecialEntry { Type = "ability", Name = "hidden" });
        Assert.Throws<InvalidDataException>(() => (Pointing)new SpecialEntry { Type = "ability", Name = "hidden" });
        Assert.Throws<NoNullAllowedException>(() => new SpecialEntry { Type = "vote", Name = "multiplier" }.FromSpecial());
        Assert.Throws<InvalidCastException>(() => new SpecialEntry { Type = "vote", Name = "multiplier", Value = "two" }.FromSpecial());
        Assert.Throws<NoNullAllowedException>(() => new SpecialEntry { Type = "player", Name = "open-eyes" }.FromSpecial());
        Assert.Throws<NoNullAllowedException>(() => new SpecialEntry { Type = "signal", Name = "card" }.FromSpecial());
        Assert.Throws<NoNullAllowedException>(() => new SpecialEntry { Type = "signal", Name = "player" }.FromSpecial());
    }

    [Fact]
    public void AppFeaturesEditTheRulesAndGiveThemBack()
    {
        MutableCharacter character = ScriptParse.DeserializeMutableBotcScript("""
            [{"id":"c1","name":"C1","ability":"x","special":[
              {"type":"selection","name":"bag-disabled"},{"type":"vote","name":"hidden"},{"type":"vote","name":"multiplier","value":"2"},
              {"type":"ability","name":"pointing","time":"day","global":"demon"},{"type":"ability","name":"pointing","time":"night","global":"demon"},
              {"type":"signal","name":"card","value":"1","time":"night"},{"type":"signal","name":"card","value":"1","time":"day"},
              {"type":"signal","name":"player","value":"p"},{"type":"player","name":"open-eyes","time":"day"}]}]
            """).Characters[0];
        MutableAppFeatures features = character.MutableAppFeatures;

        // Trace: the two demon pointing entries merge into Day | Night on the Demon scope, and the
        // two card signals with the same value merge into one signal whose None scope holds both
        // times, leaving one card and one player signal.
        Assert.Equal((SelectionRule.Disabled, true, 2), (features.Selection, features.IsHidden, features.Multiplier));
        Assert.Equal(TimeOfDay.Day | TimeOfDay.Night, features.AbilityPointing.Demon);
        Assert.Equal(TimeOfDay.None, features.AbilityPointing.None);
        Assert.Equal([DirectionEnum.Card, DirectionEnum.Player], features.Signals.Select(s => s.Direction));
        Assert.Equal(TimeOfDay.Day | TimeOfDay.Night, features.Signals[0].CardTimes.None);

        features.Selection = SelectionRule.Duplicates;
        features.IsHidden = false;
        features.Multiplier = 1;
        // ClearFlag removes only Night from the Demon scope and keeps Day.
        features.AbilityPointing.ClearFlag(GlobalEnum.Demon, TimeOfDay.Night);
        features.Signals[1].Direction = DirectionEnum.None;
        features.PlayerOpenEyes.None = TimeOfDay.Night;

        // Trace: Duplicates becomes BagDuplicate, hidden false and multiplier 1 give nothing, the
        // player signal with direction None is dropped, and the card signal splits into one Card
        // per time, Day before Night.
        Assert.Equal(
            [new BagDuplicate(), new OpenEyes(TimeOfDay.Night), new Pointing(TimeOfDay.Day, GlobalEnum.Demon), new Card("1", TimeOfDay.Day), new Card("1", TimeOfDay.Night)],
            features.AsISpecials());
    }

    [Fact]
    public void ScopeTimesRefusesOtherScopesWhenTheyAreDisabled()
    {
        // Built with true, only the None scope takes real times; another scope may still be set to
        // None, but a real time there throws ReadOnlyException.
        ScopeTimes openEyes = new(true);

        openEyes.SetValue(GlobalEnum.None, TimeOfDay.Day);
        openEyes.SetValue(GlobalEnum.Dead, TimeOfDay.None);

        Assert.Throws<ReadOnlyException>(() => openEyes.SetValue(GlobalEnum.Dead, TimeOfDay.Day));
        // GetPairs(true) leaves out the scope whose time is None and reports the None scope under
        // a null key.
        Assert.Equal([new KeyValuePair<GlobalEnum?, TimeOfDay?>(null, TimeOfDay.Day)], openEyes.GetPairs(true));
    }

    [Fact]
    public void SwapRevealTokenIsTheFirstGlobalReminder()
    {
        MutableCharacter character = ScriptParse.DeserializeMutableBotcScript("""
            [{"id":"c1","name":"C1","ability":"x","remindersGlobal":["Is the C1","other"],"special":[{"type":"reveal","name":"replace-character"}]}]
            """).Characters[0];

        // The first global reminder is taken as the swap reveal token and the rest become ordinary
        // reminders; converting back puts the token first again.
        Assert.True(character.MutableAppFeatures.IsSwapRevealToken);
        Assert.Equal("Is the C1", character.MutableAppFeatures.SwapRevealToken);
        Assert.Equal(["other"], character.Reminders.Select(r => r.Text));
        Assert.Equal<string>(["Is the C1", "other"], character.ToImmutable().RemindersGlobal);
    }
}
