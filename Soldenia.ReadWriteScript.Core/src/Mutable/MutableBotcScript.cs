/*
 * Wraps a saved script in an editable copy: the constructor turns its characters into
 * MutableCharacter objects, lifts every character's jinxes into one flat Jinxes list keyed by
 * owner id, and builds the mutable meta against those characters plus four official ones. The Meta
 * and Characters declared here hide the base members, which keep the last saved state; IsChanged
 * compares the two and Save overwrites the base with immutable copies. Id changes are applied to
 * jinxes by queueing old-to-new pairs and then calling SwapJinxes once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Soldenia.ReadWriteScript.Core.Special;
using Soldenia.ReadWriteScript.Core.Special.Player;

namespace Soldenia.ReadWriteScript.Core.Mutable;

public class MutableBotcScript : BotcScript
{
    public TrackedList<MutableJinx> Jinxes { get; private init; }

    public MutableMeta Meta { get; private set; }
    public TrackedList<MutableCharacter> Characters { get; private init; }

    public MutableBotcScript(BotcScript script, Dictionary<string, Character> officialCharacters)
        : this(script.Meta, script.Characters, officialCharacters, script.Errors)
    {
    }

    private readonly Dictionary<string, string> _jinxIdSwapDictionary = new();

    public MutableBotcScript(
        Meta metaInformation,
        ReadOnlyCollection<Character> characters,
        Dictionary<string, Character> officialCharacters,
        ReadOnlyCollection<string>? errors = null
    ) : base(metaInformation, characters, errors)
    {
        // Each jinx records its owning character's id as Parent and the jinx's own id as Child.
        Jinxes = [.. characters.SelectMany(c => c.Jinxes.Select(j => new MutableJinx(j.Reason, c.Id, j.Id)))];

        Characters = new TrackedList<MutableCharacter>();
        foreach (var character in characters.Select(c => c.AsMutable()))
        {
            Characters.Add(character);
        }

        // The four official entries are looked up by key, so a missing key throws
        // KeyNotFoundException; they go only to Meta, not to Characters.
        MutableCharacter[] allCharacters =
        [
            .. Characters,
            officialCharacters["dusk"].AsMutable(),
            officialCharacters["dawn"].AsMutable(),
            officialCharacters["demoninfo"].AsMutable(),
            officialCharacters["minioninfo"].AsMutable()
        ];
        Meta = metaInformation.AsMutable(allCharacters);
    }

    /// <summary>
    /// Queueing the same old id twice keeps the last new id.
    /// </summary>
    public void QueueJinxIdSwap(string oldId, string newId)
    {
        _jinxIdSwapDictionary[oldId] = newId;
    }

    public void SwapJinxes()
    {
        // ToArray fixes this set before the list is changed below, so the jinxes added later
        // aren't picked up again.
        var changedJinxes = Jinxes.Where(j => _jinxIdSwapDictionary.ContainsKey(j.Parent)).ToArray();

        foreach (var jinx in changedJinxes)
        {
            // Example with a→b queued: jinx (a, c) yields a new (b, c), and jinx (a, a) first gets
            // Child b and then yields (b, b). A jinx whose Parent isn't queued is left as is, even
            // if its Child is queued.
            if (_jinxIdSwapDictionary.TryGetValue(jinx.Child, out var newId))
            {
                jinx.Child = newId;
            }
        }

        Jinxes.AddRange(
            changedJinxes.Select(
                j =>
                    new MutableJinx(j.Rule, _jinxIdSwapDictionary[j.Parent], j.Child)
            )
        );

        foreach (var jinx in changedJinxes)
        {
            // The originals are deleted only after their replacements are added, and the queue is
            // then emptied so each batch is applied once.
            jinx.Delete();
        }
        _jinxIdSwapDictionary.Clear();
    }

    public bool IsChanged()
    {
        return Meta.IsChanged(base.Meta) || IsCharactersChanged(Characters, base.Characters);
    }

    private bool IsCharactersChanged(
        TrackedList<MutableCharacter> characters,
        ReadOnlyCollection<Character> savedCharacters
    )
    {
        // Characters are paired by position, and each one is checked together with the jinxes
        // whose Parent is its Id.
        if (characters.Count != savedCharacters.Count)
            return true;

        foreach ((var newCharacter, var character) in characters.Zip(savedCharacters))
        {
            if (newCharacter.IsChanged(character, Jinxes.Where(j => j.Parent == newCharacter.Id)))
                return true;
        }

        return false;
    }

    public void Save()
    {
        // Jinxes are written back by Parent id, so a jinx whose Parent matches no character is
        // left out of the saved characters. After this, IsChanged compares against the new values.
        base.Characters = NewCharacters().AsReadOnly();
        base.Meta = Meta.ToImmutable();
    }

    private List<Character> NewCharacters()
    {
        var newCharacters = new List<Character>();
        newCharacters.AddRange(
            Characters.Select(character => character.ToImmutable(Jinxes.Where(j => j.Parent == character.Id)))
        );
        return newCharacters;
    }
}
