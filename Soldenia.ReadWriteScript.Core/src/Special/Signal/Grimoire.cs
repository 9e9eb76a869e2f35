/*
 * Models the signal grimoire special, optionally scoped by a time of day and a global value, both
 * nullable. Converting to Special copies both. Converting back checks Type and Name, then sets
 * each field only when its string parses as the matching enum, so missing or unrecognised text
 * leaves it null instead of failing. Setters raise PropertyChanged on real changes. Generate
 * builds one Grimoire per pair from a ScopeTimes.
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

public record Grimoire : ISpecial, ITimeOfDay, IGlobal
{
    public const string Key = "signal.grimoire";
    const string Type = "signal";
    const string Name = "grimoire";
    const string ClassName = "Grimoire";


    string ISpecial.Name => Name;
    string ISpecial.Type => Type;
    string ISpecial.Key => Key;
    public Special ToSpecial() => this;

    public static SpecialFeatures FeatureId => SpecialFeatures.Grimoire;

    public SpecialFeatures GetFeatureId() => FeatureId;

    private TimeOfDay? _time;
    private GlobalEnum? _global;

    public Grimoire(TimeOfDay? time = null, GlobalEnum? global = null)
    {
        _time = time;
        _global = global;
    }

    public TimeOfDay? Time { get => _time; set => SetField(ref _time, value); }
    public GlobalEnum? Global { get => _global; set => SetField(ref _global, value); }

    public static implicit operator Special(Grimoire h)
        => new(Type, Name, global: h.Global, time: h.Time);
    public static explicit operator Grimoire(Special s)
    {
        if (s.Type != Type) throw new InvalidDataException($"Grimoire must have a type of 'signal'");
        if (s.Name != Name) throw new InvalidDataException($"Grimoire must have a name of 'grimoire");
        // Starts with both fields null, and the parses below fill them in.
        var grimoire = new Grimoire();
        // Parsing ignores letter case. A null string simply fails the parse and leaves Time unset.
        if (Enum.TryParse<TimeOfDay>(s.Time, true, out var t))
        {
            // This assignment goes through the setter, but a fresh instance has no handler
            // attached yet, so the event reaches no one.
            grimoire.Time = t;
        }
        if (Enum.TryParse<GlobalEnum>(s.Global, true, out var g))
        {
            grimoire.Global = g;
        }
        return grimoire;
    }
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append(ClassName).Append(" { ");
        if (PrintMembers(builder)) builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // Default equality on nullable enums lets equal assignments, null to null included, pass
        // silently.
        if (EqualityComparer<T>.Default.Equals(field, value)) return;
        field = value;
        OnPropertyChanged(propertyName);
    }

    public static IEnumerable<Grimoire> Generate(ScopeTimes scopeTimes) =>
        scopeTimes.GetPairs(true).Select(kv => new Grimoire(kv.Value, kv.Key));
}
