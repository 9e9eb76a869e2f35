/*
 * Builds the offline parser's official character table, keyed by each character's CharacterName,
 * from EnumExtensions.GetEveryone.
 */
using System.Collections.Generic;
using System.Linq;
using Soldenia.ReadWriteScript.Core;
using Soldenia.ReadWriteScript.Core.Facts;

namespace Soldenia.ReadWriteScript.Offline;

public partial class ScriptParseOffline : ScriptParseBase
{
    /// <summary>
    /// A new dictionary is built on every read, and ToDictionary throws if two characters share a
    /// name.
    /// </summary>
    public override Dictionary<string, Character> GetOfficialCharacters => EnumExtensions.GetEveryone().ToDictionary(character=>character.CharacterName());
}
