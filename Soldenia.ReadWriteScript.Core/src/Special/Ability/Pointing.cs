using System.ComponentModel;
using System.Runtime.CompilerServices;
using Soldenia.ReadWriteScript.Core.Mutable;

namespace Soldenia.ReadWriteScript.Core.Special.Ability;

/// <summary>
///     Used in interaction with TimeOfDay.
///     Changing this does NOT change the behavior of a script. Scripters should use this to note requirements for the
///     script to be lessen any change that may need to be made.
/// </summary>
public record Pointing : ISpecial, INotifyPropertyChanged, ITimeOfDay, IGlobal
{
    private TimeOfDay?  _time;
    private GlobalEnum? _global;
    public const string Key = "ability.pointing";
    private const string Type = "ability";
    private const string Name = "pointing";
    private const string ClassName = "Pointing";
    
    string ISpecial.Name => Name;
    string ISpecial.Type => Type;
    string ISpecial.Key => Key;

    public Special ToSpecial() => this;
    public static SpecialFeatures FeatureId => SpecialFeatures.Pointing;

    /// <inheritdoc />
    public SpecialFeatures GetFeatureId() => FeatureId;

    public Pointing(TimeOfDay? time = null, GlobalEnum? global = null)
    {
        _time = time;
        _global = global;
    }

    /// <summary>
    ///     Time of day the pointing will activate e.g., Day.
    /// </summary>
    public TimeOfDay? Time { get => _time; set => SetField(ref _time, value); }

    public GlobalEnum? Global { get => _global; set => SetField(ref _global, value); }

    /// <summary>
    ///     Converts Pointing to a Special
    /// </summary>
    public static implicit operator Special(Pointing h)
    {
        // No parameter is stored, because Pointing is described fully by Time and Global.
        return new Special(Type,
                           Name,
                           value : null,
                           time : h.Time,
                           global : h.Global);
    }

    /// <summary>
    ///     Casts a special as a Pointing object
    /// </summary>
    /// <exception cref="InvalidDataException">thrown when casting incorrect data</exception>
    public static explicit operator Pointing(Special s)
    {
        if (s.Type != Type) throw new InvalidDataException("Pointing must have a type of 'ability'");

        if (s.Name != Name) throw new InvalidDataException("Pointing must have a name of 'pointing");

        // The instance is created before assignment, and no subscriber exists yet, so these sets
        // raise no events.
        var obj = new Pointing();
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
        // An unchanged value is skipped so that PropertyChanged is not raised again.
        if (EqualityComparer<T>.Default.Equals(field, value)) return;
        field = value;
        OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Yields a Pointing for each pair from GetPairs(true). Each pair supplies Global from its key
    /// and Time from its value.
    /// </summary>
    public static IEnumerable<Pointing> Generate(ScopeTimes scopeTimes)
    {
        return scopeTimes.GetPairs(true).Select(kv => new Pointing(kv.Value, kv.Key));
    }
    }
