/*
 * Models the player open-eyes special as a mutable record tied to a time of day, and converts it
 * to and from the general Special form. Converting to Special copies Type, Name and Time.
 * Converting back checks Type and Name, then requires Time to parse as a TimeOfDay. The Time
 * setter raises PropertyChanged, and Generate builds one instance for each value that
 * AsFlags(true) yields for a given time.
 */
using Soldenia.ReadWriteScript.Core.Facts;
using Soldenia.ReadWriteScript.Core.Mutable;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace Soldenia.ReadWriteScript.Core.Special.Player;

public record OpenEyes : ISpecial, ITimeOfDay
{
    public const string Key = "player.open-eyes";
    const string Type = "player";
    const string Name = "open-eyes";
    const string ClassName = "OpenEyes";


    string ISpecial.Name => Name;
    string ISpecial.Type => Type;
    string ISpecial.Key => Key;
    public Special ToSpecial() => this;

    public static SpecialFeatures FeatureId => SpecialFeatures.OpenEyes;

    public SpecialFeatures GetFeatureId() => FeatureId;

    private TimeOfDay? _time;

    /// <summary>
    /// The constructor needs a time, but the Time property stays nullable and can be set to null
    /// afterwards.
    /// </summary>
    public OpenEyes(TimeOfDay time)
    {
        _time = time;
    }

    public TimeOfDay? Time { get => _time; set => SetField(ref _time, value); }

    public static implicit operator Special(OpenEyes h)
        => new(Type, Name, time: h.Time);
    public static explicit operator OpenEyes(Special s)
    {
        if (s.Type != Type) throw new InvalidDataException($"OpenEyes must have a type of 'player'");
        if (s.Name != Name) throw new InvalidDataException($"OpenEyes must have a name of 'open-eyes");
        // Parsing ignores case. Null, empty and unrecognised strings all fail here and raise the
        // same null-parameter exception.
        if (!Enum.TryParse<TimeOfDay>(s.Time, true, out var time))
        {
            throw new NoNullAllowedException($"Required parameter 'time' cannot be null");
        }
        return new OpenEyes(time);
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
    /// Record equality compares every instance field, so the handler list behind this event also
    /// takes part in Equals.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // Default equality on a nullable enum treats two nulls as equal, so assigning null to an
        // already-null Time raises nothing.
        if (EqualityComparer<T>.Default.Equals(field, value)) return;
        field = value;
        OnPropertyChanged(propertyName);
    }

    public static IEnumerable<OpenEyes> Generate(TimeOfDay time) =>
        time.AsFlags(true).Select((v) => new OpenEyes(v));
}
