using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Soldenia.ReadWriteScript.Core.Mutable;

namespace Soldenia.ReadWriteScript.Core;

/// <summary>
/// The initializer script in a botc script json
/// </summary>
public record Meta
{
    /// <summary>
    /// Always `_meta`
    /// </summary>
    [JsonProperty("id", Required = Required.Always)]
    public static string Id
    {
        // Static, so the value is the same for every instance and is never taken from the parsed
        // JSON.
        get => "_meta";
        private set
        {
            // Any id other than "_meta" is rejected, so a setter call can only confirm the fixed
            // value and never change it.
            if (value != "_meta") throw new InvalidDataException("Invalid id");
        }
    }

    /// <summary>
    /// The name of the script
    /// </summary>
    [JsonProperty("name", Required = Required.Always)]
    public required string Name { get; init; } = null!;

    /// <summary>
    /// The author of the script
    /// </summary>
    [JsonProperty("author")]
    public string? Author { get; init; }

    /// <summary>
    /// A link to the script's logo
    /// </summary>
    [JsonProperty("logo")]
    public string? Logo { get; init; }

    /// <summary>
    /// Whether the script has a titles image
    /// </summary>
    [JsonProperty("hideTitle")]
    public bool? IsHideTitle { get; init; }

    /// <summary>
    /// A String URL, pointing to an image that should be the background for the script. For best results, this image should be at least 1024x768.
    /// </summary>
    [JsonProperty("background")]
    public string? Background { get; init; }

    /// <summary>
    /// The first night order of the script, beginning with the <see cref="Characters.Dusk"/> and ending with the <see cref="Characters.Dawn"/>.
    /// </summary>
    [JsonProperty("firstNight", Required = Required.DisallowNull)]
    public ReadOnlyCollection<string> FirstNight { get; init; } = ReadOnlyCollection<string>.Empty;

    /// <summary>
    /// Whether the firstNight property should be serialized during Json converting
    /// </summary>
    /// <returns></returns>
    public bool ShouldSerializeFirstNight()
    {
        // An empty first night order is left out of the output instead of being written as an
        // empty array.
        return FirstNight.Count > 0;
    }

    /// <summary>
    /// The night order for every other night of the game. It begins with the <see cref="Characters.Dusk"/> and ends with the <see cref="Characters.Dawn"/>.
    /// </summary>
    [JsonProperty("otherNight", Required = Required.DisallowNull)]
    public ReadOnlyCollection<string> OtherNight { get; init; } = ReadOnlyCollection<string>.Empty;

    /// <summary>
    /// Whether the otherNight property should be serialized during Json converting
    /// </summary>
    /// <returns></returns>
    public bool ShouldSerializeOtherNight()
    {
        // An empty other night order is left out of the output, matching the first night rule.
        return OtherNight.Count > 0;
    }

    /// <summary>
    /// Rules for how the script can be modified by the Storyteller. Each rule consists of a property and a list of values.
    /// <para/>
    /// Any characters listed under the "roles" property can be added to the script if the specified conditions are met.
    /// <para/>
    /// Script rules can be added to scripts in order to allow storytellers to make certain modifications to their script. These scripts could then be shared online for people to enjoy the altered scripts. This is technically optional, however is strongly recommended by the Blood on the Clocktower creators.
    /// <para/>
    /// If rules exist for adding a Bootlegger character to the script, the "roles" should be under the "bootlegger" property instead of a "_meta" property.
    /// <para/>
    /// example:
    /// <code>
    /// "bootlegger": [
    ///   {"globalAlignment": "evil"},
    ///   {"roles": [
    ///     "_hatred",
    ///     "_bootlegger"
    ///   ]}
    /// ]
    /// </code>
    /// </summary>
    [JsonProperty("bootlegger", Required = Required.DisallowNull)]
    public ReadOnlyCollection<string> Bootlegger { get; init; } = ReadOnlyCollection<string>.Empty;

    /// <summary>
    /// Whether the bootlegger property should be serialized during Json converting
    /// </summary>
    /// <returns></returns>
    public bool ShouldSerializeBootlegger()
    {
        // No rules means no "bootlegger" key in the output at all.
        return Bootlegger.Count > 0;
    }

    /// <summary>
    /// A link to an almanac for your script, with guides of its unique in-depth rules and character synergies and interactions.
    /// </summary>
    [JsonProperty("almanac")]
    public string? Almanac { get; init; }

    /// <summary>
    /// The default value of <see cref="Meta"/>, with the property <see cref="Name"/> set to "loading..."
    /// </summary>
    public static Meta Default => new()
    {
        Name = "loading..."
    };

    /// <summary>
    /// A <see cref="MutableMeta"/> with all the same properties as this <see cref="Meta"/>.
    /// <param name="characters">The characters this Meta corresponds to. These are the original characters that will be mutated and stored in the <see cref="MutableMeta"/></param>
    /// </summary>
    /// <returns></returns>
    public MutableMeta AsMutable(MutableCharacter[] characters)
    {
        // The night orders go to the constructor together with the characters, while the plain
        // fields are copied by the initializer.
        MutableMeta meta = new MutableMeta(characters, FirstNight, OtherNight)
        {
            Author = Author,
            Background = Background,
            Logo = Logo,
            Name = Name
        };
        // Each raw bootlegger string becomes its own rule, in the original order, so an empty
        // Bootlegger gives an empty list. They go into the meta's own list, whose handlers relay
        // their edits.
        foreach (BootlegRule boot in Bootlegger.Select(b => new BootlegRule(b)))
        {
            meta.Bootlegger.Add(boot);
        }
        // A missing hideTitle value is treated as false on the mutable side.
        meta.IsHideTitle = IsHideTitle ?? false;
        meta.Almanac = Almanac;

        return meta;
    }

    /// <summary>
    /// Whether all of the properties are the same between this <see cref="Meta"/> and <paramref name="test"/>
    /// </summary>
    /// <param name="test"></param>
    /// <returns></returns>
    public bool IsSame(Meta test)
    {
        // A missing IsHideTitle counts as false, as it does on the mutable side.
        return
            Author == test.Author &&
            Almanac == test.Almanac &&
            (IsHideTitle ?? false) == (test.IsHideTitle ?? false) &&
            Background == test.Background &&
            Logo == test.Logo &&
            Name == test.Name &&
            Bootlegger.SequenceEqual(test.Bootlegger) &&
            FirstNight.SequenceEqual(test.FirstNight) &&
            OtherNight.SequenceEqual(test.OtherNight);
    }
}
