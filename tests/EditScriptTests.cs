/*
 * Exercises the mutable script: loading JSON into MutableBotcScript, and change tracking where
 * IsChanged compares against the state taken by the last Save. It also covers night orders built
 * from the meta lists or from per-character night numbers, and jinx edits including id swaps. Each
 * test deserializes its own JSON, so no test depends on another's instance.
 */
using Soldenia.ReadWriteScript.Core;
using Soldenia.ReadWriteScript.Core.Mutable;
using Soldenia.ReadWriteScript.Offline;

namespace Soldenia.Tests;

public class EditScriptTests
{
    private const string Script = """[{"id":"_meta","name":"T"},{"id":"c1","name":"C1","team":"townsfolk","ability":"You start knowing 1 thing.","special":[{"type":"ability","name":"pointing","time":"day"}]}]""";

    [Fact]
    public void TellsAnUnsavedEditAndSaveWritesIt()
    {
        MutableBotcScript script = ScriptParse.DeserializeMutableBotcScript(Script);

        // Even with no night order in the meta, the first night list is framed by dusk at the
        // start and dawn at the end.
        Assert.Equal("dusk", script.Meta.FirstNight[0].Id);
        Assert.Equal("dawn", script.Meta.FirstNight[^1].Id);
        // Save takes the baseline that IsChanged compares to, so the checks that follow measure
        // only the rename.
        script.Save();
        Assert.False(script.IsChanged());
        script.Characters[0].Name = "Renamed";
        Assert.True(script.IsChanged());
        script.Save();
        Assert.False(script.IsChanged());
        Assert.Contains("\"name\":\"Renamed\"", ScriptParse.SerializeScript(script));
    }

    [Fact]
    public void BuildsNightOrdersFromTheListsThenFromNightNumbers()
    {
        MutableBotcScript script = ScriptParse.DeserializeMutableBotcScript("""
            [{"id":"_meta","name":"T","firstNight":["b","dusk"],"bootlegger":["rule 1"]},
             {"id":"a","name":"A","ability":"x","firstNight":3,"otherNight":0},
             {"id":"b","name":"B","ability":"x","otherNight":2},
             {"id":"c","name":"C","ability":"x","firstNight":2}]
            """);

        // Trace: the meta list fixes b then dusk in that order, the unnamed characters follow by
        // number (c with firstNight 2 before a with 3), and the missing minioninfo, demoninfo and
        // dawn are appended; other nights are built from numbers, so a with otherNight 0 is left
        // out and b sits between dusk and dawn.
        Assert.Equal(["b", "dusk", "c", "a", "minioninfo", "demoninfo", "dawn"], script.Meta.FirstNight.Select(c => c.Id));
        Assert.Equal(["dusk", "b", "dawn"], script.Meta.OtherNight.Select(c => c.Id));
        Assert.Equal("rule 1", Assert.Single(script.Meta.Bootlegger).Rule);
    }

    [Fact]
    public void TellsEditsOfRemindersImagesAppFeaturesAndMeta()
    {
        MutableBotcScript script = ScriptParse.DeserializeMutableBotcScript(Script);
        script.Save();
        MutableCharacter character = script.Characters[0];

        // Adding and then clearing a reminder makes IsChanged false again, so the comparison is
        // against the saved content, not a flag set by any edit.
        character.Reminders.Add(new ReminderToken { Parent = character, IsGlobal = false, Text = "r" });
        Assert.True(script.IsChanged());
        character.Reminders.Clear();
        Assert.False(script.IsChanged());
        character.Image.Add("a.png");
        Assert.True(script.IsChanged());
        // Clearing the image and resetting the multiplier to 1 undo the earlier edits, so the next
        // true comes only from the added bootleg rule.
        character.Image.Clear();
        character.MutableAppFeatures.Multiplier = 2;
        Assert.True(script.IsChanged());
        character.MutableAppFeatures.Multiplier = 1;
        script.Meta.Bootlegger.Add(new BootlegRule("rule"));
        Assert.True(script.IsChanged());
        script.Save();
        Assert.False(script.IsChanged());
        Assert.Equal(["rule"], script.Meta.Bootlegger.Select(b => b.Rule));
    }

    [Fact]
    public void TellsEditsOfJinxes()
    {
        MutableBotcScript script = ScriptParse.DeserializeMutableBotcScript("""
            [{"id":"a","name":"A","ability":"x","jinxes":[{"id":"b","reason":"r"}]},{"id":"b","name":"B","ability":"x"}]
            """);
        script.Save();

        // Setting the rule back to its saved text makes IsChanged false again, while Delete counts
        // as a change until the next Save.
        script.Jinxes[0].Rule = "r2";
        Assert.True(script.IsChanged());
        script.Jinxes[0].Rule = "r";
        Assert.False(script.IsChanged());
        script.Jinxes[0].Delete();
        Assert.True(script.IsChanged());
        script.Save();
        Assert.False(script.IsChanged());
        // After Delete and Save, the immutable view shows no jinxes on the character, so Save
        // writes the script's jinx list back into the characters.
        Assert.Empty(((BotcScript)script).Characters[0].Jinxes);
    }

    [Fact]
    public void TellsEditsOfAlmanacAndHideTitleButNotAnUneditedFalse()
    {
        // A meta with an explicit hideTitle of false and night lists holding only the fixed
        // entries loads as unchanged; an almanac edit or setting IsHideTitle to true each counts
        // as a change.
        MutableBotcScript script = ScriptParse.DeserializeMutableBotcScript("""
            [{"id":"_meta","name":"T","hideTitle":false,"firstNight":["dusk","minioninfo","demoninfo","dawn"],"otherNight":["dusk","dawn"]}]
            """);

        Assert.False(script.IsChanged());
        script.Meta.Almanac = "https://almanac.invalid";
        Assert.True(script.IsChanged());
        script.Meta.Almanac = null;
        script.Meta.IsHideTitle = true;
        Assert.True(script.IsChanged());
    }

    [Fact]
    public void SavesTheSwapTokenOfACharacterWithoutGlobalReminderWithItsName()
    {
        MutableBotcScript script = ScriptParse.DeserializeMutableBotcScript("""
            [{"id":"c1","name":"C1","ability":"x","special":[{"type":"reveal","name":"replace-character"}]}]
            """);

        script.Save();

        // With a replace-character reveal and no global reminder, Save writes a swap token built
        // from the character's name, here "Is The C1".
        Assert.Equal<string>(["Is The C1"], ((BotcScript)script).Characters[0].RemindersGlobal);
    }

    [Fact]
    public void SwapJinxesMovesTheJinxesOfARenamedCharacter()
    {
        MutableBotcScript script = ScriptParse.DeserializeMutableBotcScript("""
            [{"id":"a","name":"A","ability":"x","jinxes":[{"id":"b","reason":"r"}]},
             {"id":"b","name":"B","ability":"x"}]
            """);

        // Changing the ids alone does not move jinxes; each old-to-new pair is queued, and
        // SwapJinxes applies the queue so both parent and child of the single jinx follow the
        // renames.
        script.Characters[0].Id = "a2";
        script.Characters[1].Id = "b2";
        script.QueueJinxIdSwap("a", "a2");
        script.QueueJinxIdSwap("b", "b2");
        script.SwapJinxes();

        MutableJinx jinx = Assert.Single(script.Jinxes);
        Assert.Equal(("a2", "b2", "r"), (jinx.Parent, jinx.Child, jinx.Rule));
        script.Save();
        Assert.Equal(new Jinx { Id = "b2", Reason = "r" }, Assert.Single(((BotcScript)script).Characters[0].Jinxes));
    }
}
