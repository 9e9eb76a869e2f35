/*
 * Reads character images and forwards script serialization and deserialization to one shared
 * parser instance. An image comes from a resource embedded in this assembly when no archive is
 * given, which is allowed only for official characters, or else from a zip entry. A zip entry is
 * copied into a rewound memory stream. Bytes are then yielded one at a time from either stream.
 */
using System.Collections;
using System.Data;
using System.IO.Compression;
using System.Reflection;
using Newtonsoft.Json;
using Soldenia.ReadWriteScript.Core;
using Soldenia.ReadWriteScript.Core.Mutable;

namespace Soldenia.ReadWriteScript.Offline;

public static class ScriptParse
{
    public static Stream GetImageStream(this ICharacter c, int index, ZipArchive? source = null)
    {
        return GetImageStream(c.Id, c.Image, index, source);
    }

    private static Stream GetImageStream(string cId, IReadOnlyList<string> cImage, int index, ZipArchive? source = null)
    {
        // Valid indexes run from 0 to Count - 1, so with three images, index 3 or -1 throws.
        if (index < 0 || index >= cImage.Count)
        {
            throw new IndexOutOfRangeException($"Image of index {index} does not exist in Character");
        }

        if (source == null)
        {
            // Without an archive, the image string is used as the name of a resource embedded in
            // this assembly.
            if (!Base.IsOfficial(cId))
            {
                throw new ArgumentException("Parameter source required for homebrew characters");
            }

            return ScriptParseAssembly.GetManifestResourceStream(cImage[index]) ?? throw new NoNullAllowedException();
        }

        // An entry of an archive opened for reading can't seek, so its bytes are copied into a stream
        // that can.
        using Stream entry = (source.GetEntry(cImage[index]) ?? throw new FileNotFoundException("Image does not exist")).Open();
        MemoryStream copy = new();
        entry.CopyTo(copy);
        // Rewinding is needed because CopyTo leaves the position at the end, and reads would
        // otherwise return nothing.
        copy.Position = 0;
        return copy;
    }

    public static IEnumerable<byte> GetImageBytes(this ICharacter c, int index, ZipArchive? source = null)
    {
        return GetImageBytes(c.GetImageStream(index, source));
    }

    private static IEnumerable<byte> GetImageBytes(Stream st)
    {
        // The stream is disposed when the enumeration ends, whether it ran to the end or was
        // abandoned.
        using Stream stream = st;
        // The loop ends at Length, or earlier if ReadByte reports end of stream with -1.
        while (st.Position != st.Length)
        {
            int c = st.ReadByte();
            if (c == -1)
            {
                yield break;
            }

            yield return (byte)c;
        }
    }

    public static Dictionary<string, Character> GetOfficialCharacters => Base.GetOfficialCharacters;
    public static bool IsOfficial(string id) => Base.IsOfficial(id);

    /// <summary>
    /// Every static member that forwards a call uses this one instance, created once when the type
    /// initializes.
    /// </summary>
    public static ScriptParseBase Base { get; } = new ScriptParseOffline();

    public static string SerializeScript(BotcScript script, Formatting? formatting = default,
        JsonSerializerSettings? settings = null, bool isExtended = false)
        => Base.SerializeScript(script, formatting, settings, isExtended);

    public static BotcScript DeserializeScript(string json, bool ignoreOfficial = false) =>
        Base.DeserializeScript(json, ignoreOfficial);

    public static MutableBotcScript DeserializeMutableBotcScript(string json, bool ignoreOfficial = false) =>
        Base.DeserializeMutableBotcScript(json, ignoreOfficial);

    /// <summary>
    /// This is the assembly that holds the embedded images read above.
    /// </summary>
    private static Assembly ScriptParseAssembly { get; } =
        Assembly.GetAssembly(typeof(ScriptParse)) ?? throw new NoNullAllowedException();
}
