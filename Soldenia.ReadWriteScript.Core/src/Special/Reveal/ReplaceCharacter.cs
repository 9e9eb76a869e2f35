/*
 * Represents the reveal replace-character special as a flag record with no data, so all instances
 * compare equal. Converting to Special carries only Type and Name. Converting back checks Type
 * "reveal" and then Name "replace-character", in that order, and throws InvalidDataException on a
 * mismatch.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace Soldenia.ReadWriteScript.Core.Special.Reveal;

public record ReplaceCharacter() : ISpecial, IFlag
{
    public const string Key = "reveal.replace-character";
    const string Type = "reveal";
    const string Name = "replace-character";
    const string ClassName = "ReplaceCharacter";


    string ISpecial.Name => Name;
    string ISpecial.Type => Type;
    string ISpecial.Key => Key;
    public Special ToSpecial() => this;

    public static SpecialFeatures FeatureId => SpecialFeatures.ReplaceCharacter;

    public SpecialFeatures GetFeatureId() => FeatureId;



    public static implicit operator Special(ReplaceCharacter a) => new(Type, Name);
    public static explicit operator ReplaceCharacter(Special s)
    {
        if (s.Type != Type) throw new InvalidDataException($"ReplaceCharacter must have a type of 'reveal'");
        if (s.Name != Name) throw new InvalidDataException($"ReplaceCharacter must have a name of 'replace-character");
        return new ReplaceCharacter();
    }
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append(ClassName).Append(" { ");
        // With no public instance members, PrintMembers writes nothing and returns false, so the
        // result is "ReplaceCharacter { }".
        if (PrintMembers(builder)) builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }

    /// <summary>
    /// Handlers are dropped and never invoked, since the record holds nothing that can change.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged { add { } remove { } }
}
