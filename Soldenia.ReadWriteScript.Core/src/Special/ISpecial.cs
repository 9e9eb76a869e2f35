/*
 * Defines the common contract for script specials and the flat, serializable record they all
 * convert to. Each concrete special converts to Special implicitly and back explicitly.
 * FromSpecial picks the concrete type from the combined "type.name" string. Special keeps time and
 * global as the strings written to JSON, and these are parsed back into enums on the way in.
 */
using Newtonsoft.Json;
using Soldenia.ReadWriteScript.Core.Mutable;
using Soldenia.ReadWriteScript.Core.Special.Player;
using Soldenia.ReadWriteScript.Core.Special.Reveal;
using Soldenia.ReadWriteScript.Core.Special.Selection;
using Soldenia.ReadWriteScript.Core.Special.Vote;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using ReplaceCharacter = Soldenia.ReadWriteScript.Core.Special.Reveal.ReplaceCharacter;

namespace Soldenia.ReadWriteScript.Core.Special;

public interface ISpecial : INotifyPropertyChanged
{
    /// <summary>
    /// Default for implementers that do not redeclare it; the instance GetFeatureId exposes the
    /// value through an ISpecial reference.
    /// </summary>
    public static virtual SpecialFeatures FeatureId => SpecialFeatures.None;

    string Type { get; }
    string Name { get; }
    public Special ToSpecial();
    public SpecialFeatures GetFeatureId();

    /// <summary>
    /// The "type.name" pair, matching a case label in Special.FromSpecial.
    /// </summary>
    string Key { get; }
}

public struct Special
{
    [JsonProperty("type")]
    public required string Type { get; set; }

    [JsonProperty("name")]
    public required string Name { get; set; }

    [JsonProperty("time")] 
    public string? Time { get; set; }

    [JsonProperty("value")] 
    public string? Value { get; set; }

    [JsonProperty("global")] 
    public string? Global { get; set; }

    /// <summary>
    /// Fills the required members so callers need no object initializer. A null or unlisted time
    /// becomes null, and GlobalEnum.None is written as null, so it reads back as no global at all.
    /// </summary>
    [SetsRequiredMembers]
    public Special(string type, string name, string? value = null, TimeOfDay? time = null, GlobalEnum? global = null)
    {
        Type = type;
        Name = name;
        Value = value;

        // These strings match enum names when case is ignored, which lets Enum.TryParse with
        // ignoreCase restore them, for example "firstNight" to FirstNight.
        Time = time switch
        {
            TimeOfDay.Pregame => "pregame",
            TimeOfDay.Day => "day",
            TimeOfDay.Night => "night",
            TimeOfDay.FirstNight => "firstNight",
            TimeOfDay.FirstDay => "firstDay",
            TimeOfDay.OtherNight => "otherNight",
            TimeOfDay.OtherDay => "otherDay",
            _ => null
        };
        Global = global switch
        {
            GlobalEnum.None => null,
            GlobalEnum.Townsfolk => "townsfolk",
            GlobalEnum.Outsider => "outsider",
            GlobalEnum.Minion => "minion",
            GlobalEnum.Demon => "demon",
            GlobalEnum.Traveller => "traveller",
            GlobalEnum.Dead => "dead",
            _ => null
        };
    }

    /// <summary>
    /// Leaves Type and Name null; if left that way, FromSpecial sees "." and throws.
    /// </summary>
    public Special()
    {
        Type = null!;
        Name = null!;
        Value = null;
        Time = null;
        Global = null;
    }

    public readonly ISpecial FromSpecial()
    {
        var combined = Type + "." + Name;
        // Each case defers to that type's explicit operator, which checks type and name again and
        // may throw on a missing or bad value. An unknown pair throws InvalidCastException.
        return combined switch
        {
            "vote.hidden" => (Hidden)this,
            "vote.multiplier" => (Multiplier)this,
            "player.open-eyes" => (OpenEyes)this,
            "signal.card" => (Signal.Card)this,
            "signal.grimoire" => (Signal.Grimoire)this,
            "signal.player" => (Signal.Player)this,
            "ability.pointing" => (Ability.Pointing)this,
            "ability.ghost-votes" => (Ability.GhostVotes)this,
            "ability.distribute-roles" => (Ability.DistributeRoles)this,
            "reveal.replace-character" => (ReplaceCharacter)this,
            "selection.bag-duplicate" => (BagDuplicate)this,
            "selection.bag-disabled" => (BagDisabled)this,
            _ => throw new InvalidCastException("Special does not match any existing type")
        };
    }
}
