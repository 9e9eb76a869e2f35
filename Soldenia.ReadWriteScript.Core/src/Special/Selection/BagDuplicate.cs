/*
 * Represents the selection bag-duplicate special as a flag record with no fields, so every
 * instance is equal to every other. Converting to Special sets only Type and Name. The explicit
 * conversion back checks Type and then Name and throws InvalidDataException on either mismatch.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace Soldenia.ReadWriteScript.Core.Special.Selection;

public record BagDuplicate() : ISpecial, IFlag
{
    public const string Key = "selection.bag-duplicate";
    const string Type = "selection";
    const string Name = "bag-duplicate";
    const string ClassName = "BagDuplicate";


    string ISpecial.Name => Name;
    string ISpecial.Type => Type;
    string ISpecial.Key => Key;
    public Special ToSpecial() => this;

    public static SpecialFeatures FeatureId => SpecialFeatures.BagDuplicated;

    public SpecialFeatures GetFeatureId() => FeatureId;



    public static implicit operator Special(BagDuplicate a) => new(Type, Name);
    /// <summary>
    /// Any Time, Value or Global on the incoming Special is ignored.
    /// </summary>
    public static explicit operator BagDuplicate(Special s)
    {
        if (s.Type != Type) throw new InvalidDataException($"BagDuplicate must have a type of 'selection'");
        if (s.Name != Name) throw new InvalidDataException($"BagDuplicate must have a name of 'bag-duplicate");
        return new BagDuplicate();
    }
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append(ClassName).Append(" { ");
        // No public instance member exists, so the output is "BagDuplicate { }".
        if (PrintMembers(builder)) builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }

    /// <summary>
    /// Adding or removing a handler does nothing, and the event is never raised.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged { add { } remove { } }
}
