/*
 * Represents the distribute-roles ability as an optional time of day and an optional global scope,
 * and converts both ways with the general Special form. Going out, the implicit operator builds a
 * Special with no value. Coming in, the explicit operator checks type and name before parsing the
 * other fields. Setters raise PropertyChanged only on a real change.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Soldenia.ReadWriteScript.Core.Mutable;

namespace Soldenia.ReadWriteScript.Core.Special.Ability;

public record DistributeRoles : ISpecial, INotifyPropertyChanged, ITimeOfDay, IGlobal
{
    private TimeOfDay?  _time;
    private GlobalEnum? _global;
    private const string Name = "distribute-roles";
    private const string Type = "ability";
    public const string Key = "ability.distribute-roles";
    private const string ClassName = "DistributeRoles";
    
    string ISpecial.Name => Name;
    string ISpecial.Type => Type;
    string ISpecial.Key => Key;

    /// <summary>
    /// Goes through the implicit operator below, so the result always has a null value.
    /// </summary>
    public Special ToSpecial() => this;
    
    
    public DistributeRoles(TimeOfDay? time = null,
                           GlobalEnum? global = null)
    {
        _time = time;
        _global = global;
    }
    public static SpecialFeatures FeatureId => SpecialFeatures.DistributeRoles;

    /// <inheritdoc />
    public SpecialFeatures GetFeatureId() => FeatureId;

    public TimeOfDay? Time { get => _time; set => SetField(ref _time, value); }

    public GlobalEnum? Global { get => _global; set => SetField(ref _global, value); }

    public static implicit operator Special(DistributeRoles h)
    {
        return new Special
                   (
                    Type,
                    Name,
                    value : null,
                    time : h.Time,
                    global : h.Global
                   );
    }

    public static explicit operator DistributeRoles(Special s)
    {
        if (s.Type != Type)
            throw new InvalidDataException("DistributeRoles must have a type of 'ability'");

        if (s.Name != Name)
            throw new InvalidDataException("DistributeRoles must have a name of 'distribute-roles");

        var obj = new DistributeRoles();
        // Parsing ignores case. A null or unrecognised string makes TryParse fail and leaves Time
        // null, unlike a bad type or name, which throws.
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
        if (EqualityComparer<T>.Default.Equals(field, value)) return;
        field = value;
        OnPropertyChanged(propertyName);
    }

    public static IEnumerable<DistributeRoles> Generate(ScopeTimes scopeTimes)
    {
        // Each pair from GetPairs(true) gives one instance, with its Key used as Global and its
        // Value as Time, so two pairs give two instances.
        return scopeTimes.GetPairs(true).Select(kv => new DistributeRoles(kv.Value, kv.Key));
    }
    }
