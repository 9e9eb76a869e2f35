/*
 * Checks the change notifications of the mutable model. A character raises PropertyChanged for its
 * own properties and relays edits inside its reminders, images and app features under that
 * member's name. The meta relays edits of its night lists and bootleg rules, a copy's edits stay
 * on the copy until CopyTo, and TrackedList raises add, remove and order events.
 */
using System.ComponentModel;
using Soldenia.ReadWriteScript.Core.Mutable;
using Soldenia.ReadWriteScript.Core.Special;
using Soldenia.ReadWriteScript.Offline;

namespace Soldenia.Tests;

public class NotificationTests
{
    /// <summary>
    /// Subscribes a recorder that keeps each raised property name in order, so tests can compare
    /// the exact sequence.
    /// </summary>
    private static List<string> Watch(INotifyPropertyChanged source)
    {
        List<string> seen = [];
        source.PropertyChanged += (_, e) => seen.Add(e.PropertyName!);
        return seen;
    }

    [Fact]
    public void OneSubscriberSeesTheEditsOfACharacterItsListsAndItsAppFeatures()
    {
        MutableCharacter character = ScriptParse.DeserializeMutableBotcScript("""[{"id":"c1","name":"C1","ability":"x"}]""").Characters[0];
        List<string> seen = Watch(character);

        character.Name = "N";
        character.Team = Soldenia.ReadWriteScript.Core.TeamEnum.Demon;
        ReminderToken token = new() { Parent = character, IsGlobal = false, Text = "r" };
        character.Reminders.Add(token);
        token.Text = "r2";
        token.Delete();
        character.MutableAppFeatures.AbilityPointing.Townsfolk = TimeOfDay.Day;
        MutableSignal signal = new("1");
        character.MutableAppFeatures.Signals.Add(signal);
        signal.CardTimes.None = TimeOfDay.Night;

        // Trace: changing Team also raises SortInfo; the token's add, text edit and Delete each
        // raise Reminders; the pointing edit, the signal add and the card-time edit each raise
        // MutableAppFeatures.
        Assert.Equal(["Name", "Team", "SortInfo", "Reminders", "Reminders", "Reminders", "MutableAppFeatures", "MutableAppFeatures", "MutableAppFeatures"], seen);
        Assert.Empty(character.Reminders);
    }

    [Fact]
    public void MetaRelaysTheEditsOfItsListsAndTheirItems()
    {
        MutableBotcScript script = ScriptParse.DeserializeMutableBotcScript("[]");
        List<string> seen = Watch(script.Meta);
        MutableCharacter character = MutableCharacter.Default;

        script.Meta.FirstNight.Add(character);
        script.Meta.OtherNight.Add(character);
        character.Name = "N";
        BootlegRule rule = new("rule");
        script.Meta.Bootlegger.Add(rule);
        rule.Rule = "rule 2";
        script.Meta.FirstNight.Remove(character);
        character.Name = "M";

        // Trace: the two adds raise FirstNight and OtherNight; the rename reaches both lists;
        // adding and editing the rule each raise Bootlegger; removal raises FirstNight, and the
        // later rename raises only OtherNight.
        Assert.Equal(["FirstNight", "OtherNight", "FirstNight", "OtherNight", "Bootlegger", "Bootlegger", "FirstNight", "OtherNight"], seen);
    }

    [Fact]
    public void LoadedRemindersImagesNightOrdersAndRulesRelayTheirEdits()
    {
        MutableBotcScript script = ScriptParse.DeserializeMutableBotcScript("""
            [{"id":"_meta","name":"T","firstNight":["c1"],"bootlegger":["rule"]},{"id":"c1","name":"C1","ability":"x","reminders":["r"]}]
            """);
        MutableCharacter character = script.Characters[0];
        List<string> seenOnCharacter = Watch(character);
        List<string> seenOnMeta = Watch(script.Meta);

        character.Reminders[0].Text = "r2";
        character.Image.Add("a.png");
        script.Meta.Bootlegger[0].Rule = "rule 2";

        Assert.Equal(["Reminders", "Image"], seenOnCharacter);
        // Items loaded from JSON relay like added ones: because c1 is in the first night list,
        // both its reminder edit and its image add also reach the meta as FirstNight.
        Assert.Equal(["FirstNight", "FirstNight", "Bootlegger"], seenOnMeta);
    }

    [Fact]
    public void EditsOfACopysAppFeaturesStayOnTheCopyUntilCopiedBack()
    {
        MutableCharacter character = ScriptParse.DeserializeMutableBotcScript("""
            [{"id":"c1","name":"C1","ability":"x","special":[{"type":"signal","name":"card","value":"1","time":"day"}]}]
            """).Characters[0];
        MutableCharacter copy = character.MakeCopy();
        List<string> seenOnCharacter = Watch(character);
        List<string> seenOnCopy = Watch(copy);

        copy.MutableAppFeatures.AbilityPointing.None = TimeOfDay.Night;
        copy.MutableAppFeatures.Signals[0].CardTimes.None = TimeOfDay.Night;

        // MakeCopy gives the copy its own app features and signals, so edits on the copy raise
        // events only there and leave the original's values untouched.
        Assert.Empty(seenOnCharacter);
        Assert.Equal(["MutableAppFeatures", "MutableAppFeatures"], seenOnCopy);
        Assert.Equal(TimeOfDay.None, character.MutableAppFeatures.AbilityPointing.None);
        Assert.Equal(TimeOfDay.Day, character.MutableAppFeatures.Signals[0].CardTimes.None);
        copy.CopyTo(character);
        Assert.Equal(TimeOfDay.Night, character.MutableAppFeatures.AbilityPointing.None);
        Assert.Equal(TimeOfDay.Night, character.MutableAppFeatures.Signals[0].CardTimes.None);
    }

    [Fact]
    public void TrackedListRaisesItsEventsOnEachKindOfChange()
    {
        TrackedList<string> list = ["b", "a", "c"];
        List<string> seen = [];
        list.ItemAdded += (_, e) => seen.Add("+" + e.NewValue);
        list.ItemRemoved += (_, e) => seen.Add("-" + e.NewValue);
        list.OrderChanged += (_, _) => seen.Add("order:" + string.Join("", list));

        list.Add("d");
        list.Remove("d");
        list.Remove("missing");
        list.Sort();
        list.Sort();
        list.SortBy(s => s == "b").ThenBy(s => s).SaveToTrackedList();
        list.MoveTo("a", "b");
        list.Reverse();

        // Trace: removing a missing item and sorting an already sorted list raise nothing; the
        // SortBy key puts b last giving acb, moving a to b's place gives cba, and Reverse gives
        // abc.
        Assert.Equal(["+d", "-d", "order:abc", "order:acb", "order:cba", "order:abc"], seen);
        // MoveTo returns false when source and target are the same item or the target is not in
        // the list.
        Assert.False(list.MoveTo("a", "a"));
        Assert.False(list.MoveTo("a", "missing"));
    }

    [Fact]
    public void ItemDeleteRemovesItFromItsList()
    {
        MutableBotcScript script = ScriptParse.DeserializeMutableBotcScript("""[{"id":"c1","name":"C1","ability":"x"}]""");
        List<string> removed = [];
        script.Characters.ItemRemoved += (_, e) => removed.Add(e.NewValue.Id);

        // Delete on an item removes it from its owning list, which raises ItemRemoved with that
        // item.
        script.Characters[0].Delete();

        Assert.Equal(["c1"], removed);
        Assert.Empty(script.Characters);
    }

    [Fact]
    public void MakeCopyAndCopyToCarryEdits()
    {
        MutableCharacter character = ScriptParse.DeserializeMutableBotcScript("""[{"id":"c1","name":"C1","ability":"x","reminders":["r"]}]""").Characters[0];

        MutableCharacter copy = character.MakeCopy();
        copy.Name = "Copy";
        copy.Reminders[0].Text = "r2";

        Assert.Equal(("C1", "r"), (character.Name, character.Reminders[0].Text));
        copy.CopyTo(character);
        Assert.Equal(("Copy", "r2"), (character.Name, character.Reminders[0].Text));
        // CopyTo moves the reminders back with their parent set to the original character, not the
        // copy.
        Assert.Same(character, character.Reminders[0].Parent);
    }
}
