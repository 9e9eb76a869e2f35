/*
 * Models the signal player special: a required string Value plus an optional time of day and
 * global scope. Converting to Special copies all three. Converting back checks Type, then Name,
 * then rejects a null Value with NoNullAllowedException. Time and Global are set only when their
 * strings parse case-insensitively; otherwise they stay null. Generate pairs one fixed Value with
 * every scope-time pair.
 */
using Soldenia.ReadWriteScript.Core.Facts;
using Soldenia.ReadWriteScript.Core.Mutable;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace Soldenia.ReadWriteScript.Core.Special.Signal;

public record Player : ISpecial, ISignal, IStringValue, ITimeOfDay, IGlobal
{
    public const string Key = "signal.player";
    const string Type = "signal";
    const string Name = "player";
    const string ClassName = "Player";


    string ISpecial.Name => Name;
    string ISpecial.Type => Type;
    string ISpecial.Key => Key;
    public Special ToSpecial() => this;

    public static SpecialFeatures FeatureId => SpecialFeatures.Player;

    public SpecialFeatures GetFeatureId() => FeatureId;

    private string _value;
    private TimeOfDay? _time;
    private GlobalEnum? _global;

    public Player(string value, TimeOfDay? time = null, GlobalEnum? global = null)
    {
        _value = value;
        _time = time;
        _global = global;
    }

    public string Value { get => _value; set => SetField(ref _value, value); }
    public TimeOfDay? Time { get => _time; set => SetField(ref _time, value); }
    public GlobalEnum? Global { get => _global; set => SetField(ref _global, value); }

    public static implicit operator Special(Player h)
        => new(Type, Name, value: h.Value, global: h.Global, time: h.Time);
    public static explicit operator Player(Special s)
    {
        if (s.Type != Type) throw new InvalidDataException($"Player must have a type of 'signal'");
        if (s.Name != Name) throw new InvalidDataException($"Player must have a name of 'player");
        // Value is the only required field, and an empty string still passes this check.
        if (s.Value == null) throw new NoNullAllowedException($"Required parameter 'value' cannot be null");
        var player = new Player(s.Value);
        // Time text naming a TimeOfDay in any letter case fills Time. Null or unknown text leaves
        // it null without error.
        if (Enum.TryParse<TimeOfDay>(s.Time, true, out var t))
        {
            player.Time = t;
        }
        if (Enum.TryParse<GlobalEnum>(s.Global, true, out var g))
        {
            player.Global = g;
        }
        return player;
    }
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append(ClassName).Append(" { ");
        if (PrintMembers(builder)) builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }

    /// <summary>
    /// Because records compare all instance fields, attached handlers affect Equals between two
    /// otherwise identical players.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// All three setters share this helper. CallerMemberName supplies the property name, so
    /// listeners receive "Value", "Time" or "Global".
    /// </summary>
    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // An equal assignment returns early, so no event fires and the field is left as it was.
        if (EqualityComparer<T>.Default.Equals(field, value)) return;
        field = value;
        OnPropertyChanged(propertyName);
    }

    public static IEnumerable<Player> Generate(string s, ScopeTimes scopeTimes) =>
        scopeTimes.GetPairs(true).Select(kv => new Player(s, kv.Value, kv.Key));
}
