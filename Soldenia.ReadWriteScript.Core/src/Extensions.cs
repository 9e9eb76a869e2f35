/*
 * Classifies character ability text by its opening phrase and splits time-of-day flags into
 * separate values. GetSortKey picks the longest SortList entry that starts the ability text.
 * GetSortType turns that entry's position into a SortType, so SortType value n stands for SortList
 * entry n-1, and ToNormalString reads the same position back. Text that matches no entry becomes
 * SortType.Other.
 */
using Soldenia.ReadWriteScript.Core.Special;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Soldenia.ReadWriteScript.Core;

public static partial class Extensions
{
    /// <summary>
    /// Yields the flags set in timeOfDay in a fixed order: pregame, then day phases, then night
    /// phases. With isCombined, a value holding every bit of Day is reported as Day alone instead
    /// of FirstDay and OtherDay, and Night works the same way. Without isCombined, or when Day's
    /// bits are not all set, the specific phases are reported one by one.
    /// </summary>
    public static IEnumerable<TimeOfDay> AsFlags(this TimeOfDay timeOfDay, bool isCombined)
    {
        if (timeOfDay.HasFlag(TimeOfDay.Pregame))
            yield return TimeOfDay.Pregame;
        if (isCombined && timeOfDay.HasFlag(TimeOfDay.Day))
            yield return TimeOfDay.Day;
        else
        {
            if (timeOfDay.HasFlag(TimeOfDay.FirstDay))
                yield return TimeOfDay.FirstDay;
            if (timeOfDay.HasFlag(TimeOfDay.OtherDay))
                yield return TimeOfDay.OtherDay;
        }
        if (isCombined && timeOfDay.HasFlag(TimeOfDay.Night))
            yield return TimeOfDay.Night;
        else
        {
            if (timeOfDay.HasFlag(TimeOfDay.FirstNight))
                yield return TimeOfDay.FirstNight;
            if (timeOfDay.HasFlag(TimeOfDay.OtherNight))
                yield return TimeOfDay.OtherNight;
        }

    }

    /// <summary>
    /// Built anew on each access, so a caller's changes never reach other callers. Positions define
    /// SortType numbers, so inserting an entry shifts every later type.
    /// </summary>
    public static List<string> SortList => new([
        "You start knowing",
        "At night",
        "Each dusk*",
        "Each night",
        "Each night*",
        "Each day",
        "Once per game, at night",
        "Once per game, at night*",
        "Once per game, during the day",
        "Once per game",
        "On your 1st night",
        "On your 1st day",
        "You think",
        "You are",
        "You have",
        "You do not know",
        "You might",
        "You ",
        "When you die",
        "When you learn that you died",
        "When ",
        "If you die",
        "If you died",
        "If you are \"mad\"",
        "If you",
        "If the demon dies",
        "If the demon kills",
        "If the demon",
        "If both",
        "If there are 5 or more players alive",
        "If ",
        "All players",
        "All ",
        "The 1st time",
        "The ",
        "Good ",
        "Evil ",
        "Players ",
        "Minions ",
    ]);
    
    public static string ToSpacedString(this SortType sortType)
    {
        // Inserts a space after a lowercase letter followed by an uppercase one, or after an
        // uppercase letter followed by uppercase-then-lowercase: "EachNight" becomes "Each Night",
        // "ABCDef" becomes "ABC Def".
        return WordBoundaryRegex().Replace(sortType.ToString(), "$1 ");
    }

    public static string ToNormalString(this SortType sortType)
    {
        return sortType switch
        {
            SortType.None => "No value",
            SortType.Other => "Other",
            _ => SortList[(int)sortType - 1].Trim()
        };
    }

    /// <summary>
    /// Computed once, when the class is initialized, for every SortType value.
    /// </summary>
    public static Dictionary<SortType, string> NormalizedSortStrings { get; } =
        Enum.GetValues<SortType>().ToDictionary(st => st, st => st.ToNormalString());

    public static SortType GetSortType(this ICharacter character)
    {
        return GetSortType(character.Ability);
    }

    public static SortType GetSortType(string abilityText)
    {
        var key = GetSortKey(abilityText);

        if (key is null)
            return SortType.Other;

        return (SortType)(SortList.IndexOf(key) + 1);
    }


    public static string? GetSortKey(this ICharacter character)
    {
        return GetSortKey(character.Ability);
    }

    public static string? GetSortKey(string? abilityText)
    {
        // Null is treated as empty text, which no key prefixes, so the result is null.
        abilityText ??= "";

        // Longest keys are tried first so specific prefixes win: "Each night*, choose" matches
        // both "Each night" and "Each night*" and gets the latter, and "You start knowing" beats
        // "You ". Matching ignores case under the current culture.
        return SortList
            .OrderByDescending(z => z.Length)
            .FirstOrDefault(key => IsMatch(abilityText, key));
    }


    public static bool IsMatch(string ability, string key)
    {
        return ability.StartsWith(key, StringComparison.CurrentCultureIgnoreCase);
    }


    [GeneratedRegex("([a-z](?=[A-Z])|[A-Z](?=[A-Z][a-z]))")]
    private static partial Regex WordBoundaryRegex();
}
