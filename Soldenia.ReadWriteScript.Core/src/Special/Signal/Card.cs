/*
 * Mutable record for a "signal.card" special carrying a string value, an optional time of day and
 * an optional global. Setters raise PropertyChanged only when a value actually changes.
 * Conversions to and from Special handle serialization. The explicit conversion checks type, name
 * and value before restoring time and global from their strings.
 */
using Soldenia.ReadWriteScript.Core.Mutable;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Soldenia.ReadWriteScript.Core.Special.Signal;

public record Card : ISpecial, ISignal, IStringValue, ITimeOfDay, IGlobal
{
    private const string Type = "signal";
    private const string Name = "card";

    private const string ClassName = "Card";

    /// <summary>
    /// Must equal the "signal.card" label that FromSpecial switches on.
    /// </summary>
    public const string Key = "signal.card";
    string ISpecial.Name => Name;
    string ISpecial.Type => Type;
    string ISpecial.Key => Key;

    public Special ToSpecial()
    {
        // Goes through the implicit conversion operator below.
        return this;
    }

    public static SpecialFeatures FeatureId => SpecialFeatures.Card;

    public SpecialFeatures GetFeatureId()
    {
        return FeatureId;
    }

    private string _value;
    private TimeOfDay? _time;
    private GlobalEnum? _global;

    /// <param name="value">The index of the card (0 based indexing)</param>
    /// <param name="time">night or day? If null, night & day</param>
    /// <param name="global">Which ScriptGlobal offset this applies do</param>
    public Card(string value, TimeOfDay? time = null, GlobalEnum? global = null)
    {
        _value = value;
        _time = time;
        _global = global;
    }

    public string Value
    {
        get => _value;
        set => SetField(ref _value, value);
    }
    
    public TimeOfDay? Time
    {
        get => _time;
        set => SetField(ref _time, value);
    }

    public GlobalEnum? Global
    {
        get => _global;
        set => SetField(ref _global, value);
    }

    public static implicit operator Special(Card h)
    {
        // Special's constructor turns Time and Global into their lowercase or camelCase strings.
        return new Special(Type, Name, h.Value, h.Time, h.Global);
    }

    public static explicit operator Card(Special s)
    {
        // Checks run in this order: wrong type, then wrong name, then a missing value; each throws
        // before any Card is built.
        if(s.Type != Type)
            throw new InvalidDataException("Card must have a type of 'signal'");
        
        if(s.Name != Name)
            throw new InvalidDataException("Card must have a name of 'card");

        if (s.Value is null)
            throw new NoNullAllowedException("Required parameter 'value' cannot be null");

        var card = new Card(s.Value);

        // Parsing ignores case, so "firstNight" gives FirstNight. A missing or unrecognised string
        // leaves the property null rather than failing.
        if (Enum.TryParse(s.Time, true, out TimeOfDay time))
            card.Time = time;

        if (Enum.TryParse(s.Global, true, out GlobalEnum global))
            card.Global = global;
    
        return card;
    }

    /// <inheritdoc />
    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Uses the default equality comparer; an equal value leaves the field alone and raises no
    /// event.
    /// </summary>
    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return;
        field = value;
        OnPropertyChanged(propertyName);
    }


    /// <summary>
    /// Builds one Card per pair from GetPairs(true). Each Card shares the text s, takes the pair's
    /// value as its time and takes the pair's key as its global.
    /// </summary>
    public static IEnumerable<Card> Generate(string s, ScopeTimes scopeTimes)
    {
        return scopeTimes.GetPairs(true)
            .Select(kv => new Card(s, kv.Value, kv.Key));
    }
    
    /// <summary>
    /// Uses the fixed ClassName, so output reads "Card { ... }"; the space before the closing brace
    /// is added only when PrintMembers wrote something.
    /// </summary>
    public override string ToString()
    {
        var builder = new System.Text.StringBuilder();
        builder.Append(ClassName);
        builder.Append(" { ");
        if (PrintMembers(builder))
            builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }
}
