/*
 * Defines a character record that Newtonsoft.Json reads and writes. Optional lists default to
 * empty immutable arrays, and the ShouldSerialize methods leave empty ones out of the output.
 * Specials are stored as ISpecial features and converted to and from their serialized form only at
 * the JSON boundary. AsMutable gives an editable copy, IsSame compares by value, and
 * ExtendedCharacter also writes the two fields that the base record only reads.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Immutable;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Soldenia.ReadWriteScript.Core.Special;
using Soldenia.ReadWriteScript.Core.Mutable;
using System.Collections.Generic;

namespace Soldenia.ReadWriteScript.Core;

public record Character : ICharacter
{
    [JsonProperty("id", Required = Required.Always)]
    public required string Id { get; init; }

    [JsonProperty("edition", Required = Required.DisallowNull)]
    public required string Edition { get; init; } = "";

    [JsonProperty("name", Required = Required.Always)]
    public required string Name { get; init; }

    [JsonProperty("firstNightReminder")]
    public string? FirstNightReminder { get; init; }

    [JsonProperty("otherNightReminder")]
    public string? OtherNightReminder { get; init; }

    [JsonProperty("firstNight")]
    public double? FirstNight { get; init; }

    [JsonProperty("otherNight")]
    public double? OtherNight { get; init; }

    [JsonProperty("team")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TeamEnum? Team { get; init; }

    /// <summary>
    /// DisallowNull with an empty default means a missing "reminders" key gives an empty array,
    /// while an explicit null fails deserialization. The same pattern holds for the other list
    /// properties.
    /// </summary>
    [JsonProperty("reminders", Required = Required.DisallowNull)]
    public ImmutableArray<string> Reminders { get; init; } = ImmutableArray<string>.Empty;
    /// <summary>
    /// Newtonsoft calls ShouldSerializeX before writing property X, so an empty list is left out of
    /// the JSON instead of being written as [].
    /// </summary>
    public bool ShouldSerializeReminders() => Reminders.Length > 0;

    [JsonProperty("setup")]
    public bool? Setup { get; init; }

    [JsonProperty("ability")]
    public required string Ability { get; init; }

    [JsonProperty("jinxes", Required = Required.DisallowNull)]
    public ImmutableArray<Jinx> Jinxes { get; init; } = ImmutableArray<Jinx>.Empty;
    public bool ShouldSerializeJinxes() => Jinxes.Length > 0;

    [JsonProperty("remindersGlobal", Required = Required.DisallowNull)]
    public ImmutableArray<string> RemindersGlobal { get; init; } = ImmutableArray<string>.Empty;
    public bool ShouldSerializeRemindersGlobal() => RemindersGlobal.Length > 0;

    [JsonProperty("special", Required = Required.DisallowNull)]
    public ImmutableArray<Special.Special> Special
    {
        // Each read builds a new array by calling ToSpecial on every stored feature, so repeated
        // reads do not return the same instance.
        get => SpecialFeatures.Select(z => z.ToSpecial()).ToArray().ToImmutableArray();
        // Deserialization sets the features through this setter, converting each Special with
        // FromSpecial; SpecialFeatures is the form actually kept.
        init => SpecialFeatures = value.Select(z => z.FromSpecial()).ToArray().ToImmutableArray();
    }

    /// <summary>
    /// Checks the stored features directly, which avoids running the conversion in the getter just
    /// to test for emptiness.
    /// </summary>
    public bool ShouldSerializeSpecial() => SpecialFeatures.Length > 0;

    [JsonIgnore]
    public ImmutableArray<ISpecial> SpecialFeatures { get; init; } = ImmutableArray<ISpecial>.Empty;

    [JsonProperty("image", Required = Required.DisallowNull)]
    public ImmutableArray<string> Image { get; init; } = ImmutableArray<string>.Empty;

    public bool ShouldSerializeImage() => Image.Length > 0;
    /// <summary>
    /// ImmutableArray implements IReadOnlyList, so the interface member hands back the same array
    /// without copying it.
    /// </summary>
    IReadOnlyList<string> ICharacter.Image => Image;

    [JsonProperty("flavor")]
    public string? Flavor { get; init; }

    /// <summary>
    /// A null Team also matches "is not Unofficial", so characters with no team are still sorted
    /// through GetSortType; only Unofficial ones get None.
    /// </summary>
    [JsonIgnore]
    public SortType SortInfo => Team is not TeamEnum.Unofficial ? this.GetSortType() : SortType.None;

    [JsonProperty("amyInfo")]
    [JsonConverter(typeof(StringEnumConverter))]
    public AmyType? AmyInfo { get; init; } = null;
    /// <summary>
    /// AmyInfo and IsPublicAction are read from JSON but never written by the base record;
    /// ExtendedCharacter overrides both checks to return true.
    /// </summary>
    public virtual bool ShouldSerializeAmyInfo() => false;

    [JsonProperty("isPublicAction")]
    public bool? IsPublicAction { get; init; } = null;

    public virtual bool ShouldSerializeIsPublicAction() => false;

    /// <summary>
    /// The expression body builds a new placeholder each time it is read, so callers never share
    /// one instance.
    /// </summary>
    public static Character Default => new()
    {
        Id = "default",
        Edition = "",
        Name = "loading...",
        Ability = "loading...",
    };

    /// <summary>
    /// The reminder lists and special features go through the constructor, and Image is spread into
    /// a new collection.
    /// </summary>
    public MutableCharacter AsMutable() => new(Reminders, RemindersGlobal, SpecialFeatures)
    {
        Ability = Ability,
        AmyInfo = AmyInfo,
        Edition = Edition,
        FirstNight = FirstNight,
        FirstNightReminder = FirstNightReminder,
        Flavor = Flavor,
        Id = Id,
        Image = [.. Image],
        IsPublicAction = IsPublicAction,
        Name = Name,
        OtherNight = OtherNight,
        OtherNightReminder = OtherNightReminder,
        Setup = Setup,
        Team = Team,
    };

    /// <summary>
    /// Jinxes are compared too, by their ids and reasons. Record equality would instead compare the
    /// immutable arrays by reference.
    /// </summary>
    public bool IsSame(Character test) => Ability == test.Ability
        && AmyInfo == test.AmyInfo
        && Edition == test.Edition
        && CompareNullableFloat(FirstNight, test.FirstNight)
        && FirstNightReminder == test.FirstNightReminder
        && Flavor == test.Flavor
        && Id == test.Id
        && Image.SequenceEqual(test.Image)
        && IsPublicAction == test.IsPublicAction
        && Name == test.Name
        && CompareNullableFloat(OtherNight, test.OtherNight)
        && OtherNightReminder == test.OtherNightReminder
        && SpecialFeatures.SequenceEqual(test.SpecialFeatures)
        && Setup == test.Setup
        && Team == test.Team
        && Reminders.SequenceEqual(test.Reminders)
        && Jinxes.SequenceEqual(test.Jinxes)
        && RemindersGlobal.SequenceEqual(test.RemindersGlobal);

    /// <summary>
    /// Both null counts as equal and exactly one null as unequal. Two values are equal when they
    /// differ by less than 0.001, so 12.0 matches 12.0005 but not 12.002.
    /// </summary>
    private static bool CompareNullableFloat(double? v1, double? v2) => (v1, v2) switch
    {
        (null, not null) => false,
        (not null, null) => false,
        (null, null) => true,
        ({ } i, { } j) => Math.Abs(i - j) < .001
    };
}

public record ExtendedCharacter : Character, ISerializeableCharacter<ExtendedCharacter>
{
    public override bool ShouldSerializeAmyInfo() => true;

    public override bool ShouldSerializeIsPublicAction() => true;

    /// <summary>
    /// Special is copied through its property, so each feature makes a round trip through ToSpecial
    /// and then FromSpecial instead of being copied directly.
    /// </summary>
    public static ExtendedCharacter FromCharacterBase(Character b) => new()
    {
        Id = b.Id,
        Edition = b.Edition,
        Name = b.Name,
        FirstNight = b.FirstNight,
        FirstNightReminder = b.FirstNightReminder,
        OtherNight = b.OtherNight,
        OtherNightReminder = b.OtherNightReminder,
        Ability = b.Ability,
        AmyInfo = b.AmyInfo,
        Reminders = b.Reminders,
        RemindersGlobal = b.RemindersGlobal,
        Team = b.Team,
        Image = b.Image,
        IsPublicAction = b.IsPublicAction,
        Setup = b.Setup,
        Special = b.Special,
        Flavor = b.Flavor,
        Jinxes = b.Jinxes
    };
}
