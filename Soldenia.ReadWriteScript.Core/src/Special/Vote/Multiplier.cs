/*
 * Mutable record for "vote.multiplier" holding one integer, which raises PropertyChanged when it
 * changes. The number is serialized as Value text and parsed back by the explicit conversion. That
 * conversion checks type, name and the presence of a value, in that order, before parsing.
 */
using Soldenia.ReadWriteScript.Core.Mutable;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;

namespace Soldenia.ReadWriteScript.Core.Special.Vote;

public record Multiplier : ISpecial, IIntegerValue
{
    private const string Type = "vote";
    private const string Name = "multiplier";

    private const string ClassName = "Multiplier";

    public const string Key = "vote.multiplier";
    string ISpecial.Name => Name;
    string ISpecial.Type =>Type;
    string ISpecial.Key => Key;

    public Special ToSpecial()
    {
        return this;
    }

    public static SpecialFeatures FeatureId => SpecialFeatures.Multiplier;

    public SpecialFeatures GetFeatureId()
    {
        return FeatureId;
    }

    private int _value;

    public Multiplier(int value)
    {
        _value = value;
    }

    public int Value
    {
        get => _value;
        set => SetField(ref _value, value);
    }

    public static implicit operator Special(Multiplier h)
    {
        // Writes the number as text, e.g. 3 becomes "3", with no time or global.
        return new Special(Type, Name, h.Value.ToString());
    }

    public static explicit operator Multiplier(Special s)
    {
        // A wrong type or name throws InvalidDataException before the value is looked at.
        if(s.Type != Type)
            throw new InvalidDataException("Multiplier must have a type of 'vote'");
        
        if(s.Name != Name)
            throw new InvalidDataException("Multiplier must have a name of 'multiplier");

        // A missing value throws here, separately from unparsable text.
        if (s.Value is null)
            throw new NoNullAllowedException("Required parameter 'value' cannot be null");
        
        
        // Text that is not a number or is out of int range, such as "x", throws
        // InvalidCastException instead of defaulting to zero; "2" yields Multiplier(2).
        return int.TryParse(s.Value, out var value)? new Multiplier(value) : throw new InvalidCastException("Value is not a number");
    }

    /// <inheritdoc />
    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // An unchanged value returns early, so no event fires.
        if (EqualityComparer<T>.Default.Equals(field, value))
            return;
        field = value;
        OnPropertyChanged(propertyName);
    }
    
    /// <summary>
    /// Prints the fixed ClassName with the record members, e.g. "Multiplier { Value = 2 }".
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
