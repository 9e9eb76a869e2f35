/*
 * Flag special "vote.hidden" with no data. Converting to Special carries only type and name, and
 * converting back only checks those two before returning a new instance.
 */
using Soldenia.ReadWriteScript.Core.Mutable;
using System;
using System.ComponentModel;
using System.IO;

namespace Soldenia.ReadWriteScript.Core.Special.Vote;

public record Hidden : ISpecial, IFlag
{
    private const string Type = "vote";
    private const string Name = "hidden";

    private const string ClassName = "Hidden";

    public const string Key = "vote.hidden";
    string ISpecial.Name => Name;
    string ISpecial.Type => Type;
    string ISpecial.Key => Key;

    public Special ToSpecial()
    {
        return this;
    }

    public static SpecialFeatures FeatureId => SpecialFeatures.Hidden;

    public SpecialFeatures GetFeatureId()
    {
        return FeatureId;
    }

    public static implicit operator Special(Hidden a)
    {
        return new Special(Type, Name);
    }

    public static explicit operator Hidden(Special s)
    {
        if(s.Type != Type)
            throw new InvalidDataException("Hidden must have a type of 'vote'");
        
        if(s.Name != Name)
            throw new InvalidDataException("Hidden must have a name of 'hidden");

        // Holds no state, so every valid Special yields an equal, fresh instance.
        return new Hidden();
    }

    /// <inheritdoc />
    public event PropertyChangedEventHandler? PropertyChanged
    {
        // Nothing can change, so added handlers are discarded and the event is never raised.
        add { }
        remove { }
    }

    public override string ToString()
    {
        var builder = new System.Text.StringBuilder();
        builder.Append(ClassName);
        builder.Append(" { ");
        // With no printable members, PrintMembers returns false and the result is "Hidden { }".
        if (PrintMembers(builder))
            builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }
}
