namespace Soldenia.ReadWriteScript.Core;

/// <summary>
/// A standard <see cref="Character"/>
/// </summary>
public record StandardCharacter : Character, ISerializeableCharacter<StandardCharacter>
{
    /// <summary>
    /// Always returns false
    /// </summary>
    /// <returns></returns>
    public override bool ShouldSerializeAmyInfo()
    {
        // Standard form never writes AmyInfo, whatever its value.
        return false;
    }

    /// <summary>
    /// Always returns false
    /// </summary>
    /// <returns></returns>
    public override bool ShouldSerializeIsPublicAction()
    {
        // Standard form never writes IsPublicAction either; the extended form is what keeps these
        // fields.
        return false;
    }

    /// <summary>
    /// Get a <see cref="StandardCharacter"/> from every property in a <see cref="Character"/>
    /// </summary>
    /// <param name="b"></param>
    /// <returns></returns>
    public static StandardCharacter FromCharacterBase(Character b)
    {
        // Every property is copied across, including AmyInfo and IsPublicAction; they are only
        // left out when serialized. Reference values such as Reminders and Jinxes are assigned,
        // not cloned.
        return new StandardCharacter()
        {
            Id = b.Id,
            Edition = b.Edition,
            Name = b.Name,
            FirstNight = b.FirstNight,
            FirstNightReminder = b.FirstNightReminder,
            OtherNight = b.OtherNight,
            OtherNightReminder = b.OtherNightReminder,
            Ability = b.Ability,
            AmyInfo = b.AmyInfo,
            Reminders = b.Reminders,
            RemindersGlobal = b.RemindersGlobal,
            Team = b.Team,
            Image = b.Image,
            IsPublicAction = b.IsPublicAction,
            Setup = b.Setup,
            Special = b.Special,
            Flavor = b.Flavor,
            Jinxes = b.Jinxes
        };
    }
}
