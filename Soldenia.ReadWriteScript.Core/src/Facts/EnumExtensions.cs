using System.Collections.Immutable;
using System.Data;
using Newtonsoft.Json;

namespace Soldenia.ReadWriteScript.Core.Facts;

/// <summary>
/// The officially released characters, read from the JSON array embedded in this assembly.
/// </summary>
public static class EnumExtensions
{
    /// <summary>
    /// Parsed once; the records are immutable, so every caller can share them.
    /// </summary>
    private static readonly ImmutableArray<Character> Everyone = ReadEveryone();

    /// <summary>
    /// Every officially released character, and the night order entries dusk, minioninfo,
    /// demoninfo and dawn.
    /// </summary>
    public static IEnumerable<Character> GetEveryone() => Everyone;

    /// <summary>
    /// The key an official character is looked up by: its id.
    /// </summary>
    public static string CharacterName(this Character character) => character.Id;

    private static ImmutableArray<Character> ReadEveryone()
    {
        using Stream stream = typeof(EnumExtensions).Assembly.GetManifestResourceStream("characters.json")
            ?? throw new NoNullAllowedException();
        using StreamReader reader = new(stream);
        return [.. JsonConvert.DeserializeObject<Character[]>(reader.ReadToEnd()) ?? []];
    }
}
