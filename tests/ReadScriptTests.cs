/*
 * Checks reading scripts into the immutable BotcScript: meta and homebrew fields, images given as
 * a string, an array or null, and jinxes. It also checks that unusable entries and broken text
 * become error strings instead of exceptions.
 */
using Soldenia.ReadWriteScript.Core;
using Soldenia.ReadWriteScript.Core.Special.Ability;
using Soldenia.ReadWriteScript.Offline;

namespace Soldenia.Tests;

public class ReadScriptTests
{
    private const string Script = """[{"id":"_meta","name":"T"},{"id":"c1","name":"C1","team":"townsfolk","ability":"You start knowing 1 thing.","special":[{"type":"ability","name":"pointing","time":"day"}]}]""";

    [Fact]
    public void ReadsMetaAndHomebrewCharacter()
    {
        BotcScript script = ScriptParse.DeserializeScript(Script);

        Assert.Equal("T", script.Meta.Name);
        Assert.Empty(script.Errors);
        Character character = Assert.Single(script.Characters);
        Assert.Equal(TeamEnum.Townsfolk, character.Team);
        Assert.Equal(SortType.YouStartKnowing, character.SortInfo);
        // The special entry with type ability and name pointing becomes a Pointing record carrying
        // its day time.
        Assert.Equal(new Pointing(Soldenia.ReadWriteScript.Core.Special.TimeOfDay.Day), Assert.Single(character.SpecialFeatures));
    }

    [Fact]
    public void ReadsImageAsStringOrArrayAndJinxes()
    {
        BotcScript script = ScriptParse.DeserializeScript("""
            [{"id":"a","name":"A","ability":"x","image":"a.png","jinxes":[{"id":"b","reason":"r"}]},
             {"id":"b","name":"B","ability":"x","image":["b1.png","b2.png"]}]
            """);

        Assert.Empty(script.Errors);
        Assert.Equal<string>(["a.png"], script.Characters[0].Image);
        Assert.Equal(new Jinx { Id = "b", Reason = "r" }, Assert.Single(script.Characters[0].Jinxes));
        Assert.Equal<string>(["b1.png", "b2.png"], script.Characters[1].Image);
        // A script with no _meta entry still gets a meta, named "Script Name".
        Assert.Equal("Script Name", script.Meta.Name);
    }

    [Fact]
    public void ANullImageIsAnEmptyImageList()
    {
        BotcScript script = ScriptParse.DeserializeScript("""[{"id":"x","name":"X","ability":"a","image":null}]""");

        Assert.Empty(script.Errors);
        Assert.Empty(Assert.Single(script.Characters).Image);
    }

    [Fact]
    public void GivesAnErrorForEachEntryItCannotUse()
    {
        // Trace: a null entry gives Missing Value, an unknown bare id gives Character Not Found,
        // an object without an id gives the required property message, and a numeric image gives
        // Invalid Data; that last character is still kept, with an empty image list.
        BotcScript script = ScriptParse.DeserializeScript("""[null, "custom_x", {"name":"n"}, {"id":"x","name":"X","ability":"a","image":5}]""");

        Assert.Equal(4, script.Errors.Count);
        Assert.StartsWith("Missing Value", script.Errors[0]);
        Assert.StartsWith("Character Not Found: custom_x", script.Errors[1]);
        Assert.EndsWith("did not have required property id", script.Errors[2]);
        Assert.StartsWith("Invalid Data: x", script.Errors[3]);
        Assert.Empty(Assert.Single(script.Characters).Image);
    }

    [Theory]
    [InlineData("{}")]
    [InlineData("[1,")]
    [InlineData("")]
    public void GivesOneErrorAndNoCharactersForANonArrayOrBrokenText(string json)
    {
        // An object, a truncated array or empty text each give exactly one error, no characters
        // and the default meta.
        BotcScript script = ScriptParse.DeserializeScript(json);

        Assert.Single(script.Errors);
        Assert.Empty(script.Characters);
        Assert.Equal(Meta.Default.Name, script.Meta.Name);
    }
}
