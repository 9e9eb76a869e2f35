/*
 * Models the ghost-votes ability as a record holding an optional time of day and an optional
 * global scope, kept in step with the generic Special type. Converting to Special yields fixed
 * type and name strings plus these two values. Converting back throws InvalidDataException for any
 * Special whose type or name differ. Both properties notify listeners through SetField, and
 * Generate builds instances in bulk from ScopeTimes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Soldenia.ReadWriteScript.Core.Mutable;

namespace Soldenia.ReadWriteScript.Core.Special.Ability;

/// <summary>
///     Used in interaction with TimeOfDay.
///     Changing this does NOT change the behavior of a script. Scripters should use this to note requirements for the
///     script to be lessen any change that may need to be made.
/// </summary>
public record GhostVotes : ISpecial, INotifyPropertyChanged, ITimeOfDay, IGlobal
{
    private TimeOfDay?  _time;
    private GlobalEnum? _global;
    public const string Key = "ability.ghost-votes";
    private const string Type = "ability";
    private const string Name = "ghost-votes";
    private const string ClassName = "GhostVotes";
    public GhostVotes(TimeOfDay? time = null,
                      GlobalEnum? global = null)
    {
        _time = time;
        _global = global;
    }

    string ISpecial.Name => Name;
    string ISpecial.Type => Type;
    string ISpecial.Key => Key;

    public Special ToSpecial() => this;
    public static SpecialFeatures FeatureId => SpecialFeatures.GhostVotes;

    /// <inheritdoc />
    public SpecialFeatures GetFeatureId() => FeatureId;

    public TimeOfDay? Time { get => _time; set => SetField(ref _time, value); }

    public GlobalEnum? Global { get => _global; set => SetField(ref _global, value); }

    public static implicit operator Special(GhostVotes h)
    {
        return new Special(Type,
                           Name,
                           value : null,
                           time : h.Time,
                           global : h.Global);
    }

    public static explicit operator GhostVotes(Special s)
    {
        // String comparison here is ordinal and case-sensitive, so a type of Ability instead of
        // ability is rejected, even though the fields below are parsed ignoring case.
        if (s.Type != Type) throw new InvalidDataException("GhostVotes must have a type of 'ability'");

        if (s.Name != Name) throw new InvalidDataException("GhostVotes must have a name of 'ghost-votes");

        // The new object has no PropertyChanged subscribers yet, so the assignments below raise
        // events that nobody receives.
        var obj = new GhostVotes();
        if (Enum.TryParse(s.Time, true, out TimeOfDay time)) obj.Time = time;

        if (Enum.TryParse(s.Global, true, out GlobalEnum globalParsed)) obj.Global = globalParsed;

        return obj;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // Equal values return early, so assigning the current value, null to null included, never
        // notifies.
        if (EqualityComparer<T>.Default.Equals(field, value)) return;
        field = value;
        OnPropertyChanged(propertyName);
    }

    public static IEnumerable<GhostVotes> Generate(ScopeTimes scopeTimes)
    {
        // Value is passed before Key to match the constructor's time-then-global order.
        return scopeTimes.GetPairs(true).Select(kv => new GhostVotes(kv.Value, kv.Key));
    }
    }
