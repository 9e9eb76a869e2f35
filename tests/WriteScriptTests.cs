/*
 * Checks writing scripts back to JSON: the meta object comes first and the written text reads back
 * to the same script. It also checks that only the extended form keeps amyInfo and isPublicAction,
 * and that empty lists are left out.
 */
using Newtonsoft.Json.Linq;
using Soldenia.ReadWriteScript.Core;
using Soldenia.ReadWriteScript.Offline;

namespace Soldenia.Tests;

public class WriteScriptTests
{
    private const string Script = """[{"id":"_meta","name":"T"},{"id":"c1","name":"C1","team":"townsfolk","ability":"You start knowing 1 thing.","amyInfo":"FirstNight","isPublicAction":true,"special":[{"type":"ability","name":"pointing","time":"day"}]}]""";

    [Fact]
    public void WritesMetaFirstAndReadsBackTheSame()
    {
        BotcScript script = ScriptParse.DeserializeScript(Script);

        string json = ScriptParse.SerializeScript(script);

        JArray written = JArray.Parse(json);
        Assert.Equal("_meta", written[0]["id"]);
        Assert.Equal("pointing", written[1]["special"]![0]!["name"]);
        BotcScript reread = ScriptParse.DeserializeScript(json);
        Assert.True(reread.Meta.IsSame(script.Meta));
        // The standard form drops amyInfo and isPublicAction, so the reread character matches the
        // original only with both cleared.
        Assert.True(reread.Characters[0].IsSame(script.Characters[0] with { AmyInfo = null, IsPublicAction = null }));
    }

    [Fact]
    public void StandardFormLeavesOutAmyInfoAndExtendedFormKeepsIt()
    {
        BotcScript script = ScriptParse.DeserializeScript(Script);

        JObject standard = (JObject)JArray.Parse(ScriptParse.SerializeScript(script))[1];
        JObject extended = (JObject)JArray.Parse(ScriptParse.SerializeScript(script, isExtended: true))[1];

        Assert.False(standard.ContainsKey("amyInfo"));
        Assert.False(standard.ContainsKey("isPublicAction"));
        Assert.Equal("FirstNight", extended["amyInfo"]);
        Assert.True(extended["isPublicAction"]!.Value<bool>());
    }

    [Fact]
    public void LeavesOutEmptyLists()
    {
        BotcScript script = ScriptParse.DeserializeScript("""[{"id":"c1","name":"C1","ability":"x"}]""");

        JArray written = JArray.Parse(ScriptParse.SerializeScript(script));

        // With no meta entry in the input, a meta holding only id and name is written first; the
        // character gains an edition property and its empty lists are left out.
        Assert.Equal(["id", "name"], ((JObject)written[0]).Properties().Select(p => p.Name));
        Assert.Equal(["id", "edition", "name", "ability"], ((JObject)written[1]).Properties().Select(p => p.Name));
    }
}
