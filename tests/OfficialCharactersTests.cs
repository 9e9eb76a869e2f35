/*
 * Checks the official character table: it holds ids across editions plus the night order entries,
 * and bare id strings in a script resolve to official records. It also checks that an official id
 * replaces the script's own object unless ignoreOfficial is set, that embedded images begin with
 * the given signature bytes, and that scripts without night lists take the official numbers.
 */
using Soldenia.ReadWriteScript.Core;
using Soldenia.ReadWriteScript.Core.Mutable;
using Soldenia.ReadWriteScript.Offline;

namespace Soldenia.Tests;

public class OfficialCharactersTests
{
    [Fact]
    public void HoldsTheOfficialCharactersAndNightOrderEntriesByTheirIds()
    {
        Dictionary<string, Character> official = ScriptParse.GetOfficialCharacters;

        foreach (string id in new[] { "washerwoman", "fortuneteller", "scarletwoman", "imp", "grandmother", "zombuul", "clockmaker", "vortox", "noble", "gunslinger", "spiritofivory", "dusk", "minioninfo", "demoninfo", "dawn" })
        {
            Assert.True(ScriptParse.IsOfficial(id), id);
            Assert.Equal(id, official[id].Id);
        }
        Assert.False(ScriptParse.IsOfficial("custom_x"));
        Assert.Equal(TeamEnum.Special, official["dusk"].Team);
        // Every official entry outside the Special team has at least one image.
        Assert.All(official.Values.Where(c => c.Team != TeamEnum.Special), c => Assert.NotEmpty(c.Image));
    }

    [Fact]
    public void ReadsBareOfficialIds()
    {
        BotcScript script = ScriptParse.DeserializeScript("""["washerwoman","imp","zombuul","vortox","clockmaker"]""");

        Assert.Empty(script.Errors);
        Assert.Equal(["washerwoman", "imp", "zombuul", "vortox", "clockmaker"], script.Characters.Select(c => c.Id));
        Assert.Equal([TeamEnum.Townsfolk, TeamEnum.Demon, TeamEnum.Demon, TeamEnum.Demon, TeamEnum.Townsfolk], script.Characters.Select(c => c.Team));
        Assert.Equal(SortType.YouStartKnowing, script.Characters[0].SortInfo);
        Assert.Equal(SortType.EachNightAfter, script.Characters[1].SortInfo);
    }

    [Fact]
    public void AnOfficialIdWinsOverItsObjectUnlessOfficialIsIgnored()
    {
        const string json = """[{"id":"imp","name":"My Imp","ability":"x"}]""";

        // The object's own name is dropped in favour of the official record unless ignoreOfficial
        // is true.
        Assert.Equal("Imp", ScriptParse.DeserializeScript(json).Characters[0].Name);
        Assert.Equal("My Imp", ScriptParse.DeserializeScript(json, ignoreOfficial: true).Characters[0].Name);
    }

    [Fact]
    public void EveryOfficialImageIsAnEmbeddedPng()
    {
        byte[] signature = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A];

        Assert.All(ScriptParse.GetOfficialCharacters.Values.Where(c => c.Image.Length > 0),
            c => Assert.Equal(signature, c.GetImageBytes(0).Take(8)));
    }

    [Fact]
    public void AScriptWithoutNightOrderIsOrderedByTheOfficialNumbers()
    {
        MutableBotcScript script = ScriptParse.DeserializeMutableBotcScript("""[{"id":"_meta","name":"T"},"washerwoman","poisoner","imp"]""");

        // Trace: with no meta night lists, the first night puts minioninfo and demoninfo before
        // poisoner, then washerwoman, and leaves imp out; other nights hold poisoner then imp and
        // no washerwoman.
        Assert.Equal(["dusk", "minioninfo", "demoninfo", "poisoner", "washerwoman", "dawn"], script.Meta.FirstNight.Select(c => c.Id));
        Assert.Equal(["dusk", "poisoner", "imp", "dawn"], script.Meta.OtherNight.Select(c => c.Id));
    }
}
