/*
 * Holds one character's editable app features and converts them to and from ISpecial lists. The
 * three-argument constructor resets four ScopeTimes sets and then reads each special into plain
 * fields, flag sets or signal trackers, while AsISpecials walks the same state to produce specials
 * again. The five nested ScopeTimes, the Signals list and every signal reported by ItemAdded
 * forward their changes as PropertyChanged under the matching property name, so one subscriber on
 * this object sees edits at any depth. CopyTo moves the whole state into another instance, and
 * Delete only raises OnDelete for whoever holds this object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Soldenia.ReadWriteScript.Core.Special;
using Soldenia.ReadWriteScript.Core.Special.Ability;
using Soldenia.ReadWriteScript.Core.Special.Player;
using Soldenia.ReadWriteScript.Core.Special.Reveal;
using Soldenia.ReadWriteScript.Core.Special.Selection;
using Soldenia.ReadWriteScript.Core.Special.Signal;
using Soldenia.ReadWriteScript.Core.Special.Vote;

namespace Soldenia.ReadWriteScript.Core.Mutable;

public class MutableAppFeatures : INotifyPropertyChanged, IDeletable<ValueChangedArgs<MutableAppFeatures>>
{
    private SelectionRule _selection;
    private bool _isHidden;
    /// <summary>
    /// Defaults to 1, the value at which GetStaticFeaturesSpecial emits no Multiplier special.
    /// </summary>
    private int _multiplier = 1;
    private ScopeTimes _abilityPointing = new();
    private ScopeTimes _abilityGhostVotes = new();
    private ScopeTimes _abilityDistributeRoles = new();
    /// <summary>
    /// Unlike the other four sets, this one isn't reset by InitDictionary in the loading
    /// constructor, and only its None entry is read and written here.
    /// </summary>
    private ScopeTimes _playerOpenEyes = new(true);
    private ScopeTimes _signalGrimoire = new();
    /// <summary>
    /// Signals are matched by Value and Direction while loading, so a Card special and a Player
    /// special with the same value get separate trackers.
    /// </summary>
    public TrackedList<MutableSignal> Signals { get; } = [];

    public MutableAppFeatures(MutableCharacter parent)
    {
        Parent = parent;
        // Assigning a new ScopeTimes through a setter raises one change and moves its handler to the
        // new instance, so later edits inside it are forwarded too.
        AbilityPointing.PropertyChanged += AbilityPointing_PropertyChanged;
        AbilityGhostVotes.PropertyChanged += AbilityGhostVotes_PropertyChanged;
        AbilityDistributeRoles.PropertyChanged += AbilityDistributeRoles_PropertyChanged;
        SignalGrimoire.PropertyChanged += SignalGrimoire_PropertyChanged;
        Signals.ItemAdded += Signals_ItemAdded;
        Signals.ItemRemoved += Signals_ItemRemoved;
        Signals.OrderChanged += Signals_OrderChanged;
        PlayerOpenEyes.PropertyChanged += PlayerOpenEyes_PropertyChanged;
    }

    /// <summary>
    /// Each forwarding handler raises the change under the outer property's name, not the inner
    /// one, so a listener learns which set changed but not which entry.
    /// </summary>
    private void PlayerOpenEyes_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(PlayerOpenEyes));
    }

    private void Signals_OrderChanged(object? sender, ValueChangedArgs<TrackedList<MutableSignal>> e)
    {
        OnPropertyChanged(nameof(Signals));
    }

    /// <summary>
    /// e.NewValue carries the removed signal; its handler is taken off so a removed signal no
    /// longer raises Signals changes here.
    /// </summary>
    private void Signals_ItemRemoved(object? sender, ValueChangedArgs<MutableSignal> e)
    {
        OnPropertyChanged(nameof(Signals));
        e.NewValue.PropertyChanged -= MutableSignal_PropertyChanged;
    }

    /// <summary>
    /// Subscribing here is what makes a signal's own PropertyChanged reach listeners as a Signals
    /// change.
    /// </summary>
    private void Signals_ItemAdded(object? sender, ValueChangedArgs<MutableSignal> e)
    {
        OnPropertyChanged(nameof(Signals));
        e.NewValue.PropertyChanged += MutableSignal_PropertyChanged;
    }

    private void MutableSignal_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(Signals));
    }

    private void SignalGrimoire_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(SignalGrimoire));
    }

    private void AbilityDistributeRoles_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(AbilityDistributeRoles));
    }

    private void AbilityGhostVotes_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(AbilityGhostVotes));
    }

    private void AbilityPointing_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(AbilityPointing));
    }

    /// <summary>
    /// Loads state from specials; the first global reminder supplies the swap token text when a
    /// ReplaceCharacter special is present.
    /// </summary>
    public MutableAppFeatures(MutableCharacter parent, IEnumerable<ISpecial> specialFeatures, ReminderToken? firstGlobalReminder)
        : this(parent)
    {
        // The four sets are reset before Initialize so that SetDictionary writes onto scopes that
        // all start at TimeOfDay.None; PlayerOpenEyes is not reset.
        InitDictionary(AbilityDistributeRoles);
        InitDictionary(AbilityGhostVotes);
        InitDictionary(AbilityPointing);
        InitDictionary(SignalGrimoire);
        Initialize(specialFeatures, firstGlobalReminder);
        // The reminder's text now sits in SwapRevealToken, so the reminder is taken out of the
        // parent's list; with no ReplaceCharacter special it stays.
        if (IsSwapRevealToken && firstGlobalReminder != null)
            parent.Reminders.Remove(firstGlobalReminder);
    }

    private MutableCharacter Parent { get; }

    public SelectionRule Selection
    {
        get => _selection;
        set => SetField(ref _selection, value, nameof(Selection));
    }

    public bool IsHidden
    {
        get => _isHidden;
        set => SetField(ref _isHidden, value, nameof(IsHidden));
    }

    public int Multiplier
    {
        get => _multiplier;
        set => SetField(ref _multiplier, value, nameof(Multiplier));
    }

    private bool _isSwapRevealToken;
    private string? _swapRevealToken = null;

    public bool IsSwapRevealToken
    {
        get => _isSwapRevealToken;
        set => SetField(ref _isSwapRevealToken, value, nameof(IsSwapRevealToken));
    }

    public string? SwapRevealToken
    {
        get => _swapRevealToken;
        set => SetField(ref _swapRevealToken, value, nameof(SwapRevealToken));
    }
    #region AbilityPointing

    public ScopeTimes AbilityPointing
    {
        get => _abilityPointing;
        set
        {
            // The same pattern holds for the setters below. value must not be null, because the
            // handler is attached to the field after SetField. If value equals the current
            // instance, SetField keeps the old one and the handler is removed and re-added,
            // leaving exactly one subscription.
            _abilityPointing.PropertyChanged -= AbilityPointing_PropertyChanged;
            SetField(ref _abilityPointing, value, nameof(AbilityPointing));
            _abilityPointing.PropertyChanged += AbilityPointing_PropertyChanged;
        }
    }

    #endregion

    #region AbilityGhostVotes

    public ScopeTimes AbilityGhostVotes
    {
        get => _abilityGhostVotes;
        set
        {
            _abilityGhostVotes.PropertyChanged -= AbilityGhostVotes_PropertyChanged;
            SetField(ref _abilityGhostVotes, value, nameof(AbilityGhostVotes));
            _abilityGhostVotes.PropertyChanged += AbilityGhostVotes_PropertyChanged;
        }
    }

    #endregion

    #region AbilityDistributeRoles

    public ScopeTimes AbilityDistributeRoles
    {
        get => _abilityDistributeRoles;
        set
        {
            _abilityDistributeRoles.PropertyChanged -= AbilityDistributeRoles_PropertyChanged;
            SetField(ref _abilityDistributeRoles, value, nameof(AbilityDistributeRoles));
            _abilityDistributeRoles.PropertyChanged += AbilityDistributeRoles_PropertyChanged;
        }
    }

    #endregion

    #region PlayerOpenEyes

    public ScopeTimes PlayerOpenEyes
    {
        get => _playerOpenEyes;
        set
        {
            _playerOpenEyes.PropertyChanged -= PlayerOpenEyes_PropertyChanged;
            SetField(ref _playerOpenEyes, value, nameof(PlayerOpenEyes));
            _playerOpenEyes.PropertyChanged += PlayerOpenEyes_PropertyChanged;
        }
    }

    #endregion

    #region SignalGrimoire

    public ScopeTimes SignalGrimoire
    {
        get => _signalGrimoire;
        set
        {
            _signalGrimoire.PropertyChanged -= SignalGrimoire_PropertyChanged;
            SetField(ref _signalGrimoire, value, nameof(SignalGrimoire));
            _signalGrimoire.PropertyChanged += SignalGrimoire_PropertyChanged;
        }
    }

    #endregion
    /// <summary>
    /// Output order is fixed: static features, open eyes, grimoire, distribute roles, ghost votes,
    /// pointing, then each signal's specials in list order. AddRange enumerates at once, so an
    /// unknown Selection throws here rather than later.
    /// </summary>
    public IEnumerable<ISpecial> AsISpecials()
    {
        var newSpecialFeatures = new List<ISpecial>();
        newSpecialFeatures.AddRange(GetStaticFeaturesSpecial());
        // Only the None scope of PlayerOpenEyes is passed, matching Initialize, which ORs every
        // OpenEyes time into None.
        newSpecialFeatures.AddRange(OpenEyes.Generate(PlayerOpenEyes.None));
        newSpecialFeatures.AddRange(Grimoire.Generate(SignalGrimoire));
        newSpecialFeatures.AddRange(DistributeRoles.Generate(AbilityDistributeRoles));
        newSpecialFeatures.AddRange(GhostVotes.Generate(AbilityGhostVotes));
        newSpecialFeatures.AddRange(Pointing.Generate(AbilityPointing));
        newSpecialFeatures.AddRange(Signals.SelectMany(s => s.AsISpecial()));
        return newSpecialFeatures.AsReadOnly();
    }

    /// <summary>
    /// This is an iterator, so none of its checks run until it is enumerated.
    /// </summary>
    private IEnumerable<ISpecial> GetStaticFeaturesSpecial()
    {
        // Default yields nothing here; any value other than the three named ones throws
        // ArgumentOutOfRangeException, whatever the position of its case label.
        switch (Selection)
        {
            case SelectionRule.Disabled:
                yield return new BagDisabled();
                break;
            case SelectionRule.Duplicates:
                yield return new BagDuplicate();
                break;
            default:
                throw new ArgumentOutOfRangeException();
            case SelectionRule.Default:
                break;
        }

        if (IsHidden)
            yield return new Hidden();
        // Example: Multiplier 3 yields Multiplier(3), while Multiplier 1 yields nothing;
        // Initialize sets Multiplier back from the special's Value.
        if (Multiplier != 1)
            yield return new Multiplier(Multiplier);
        if (IsSwapRevealToken)
            yield return new ReplaceCharacter();
    }

    /// <summary>
    /// Only raises OnDelete; this object keeps its handlers and state, and anything further is left
    /// to OnDelete's subscribers.
    /// </summary>
    public void Delete()
    {
        OnDelete?.Invoke(this, new ValueChangedArgs<MutableAppFeatures>(this));
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    public event EventHandler<ValueChangedArgs<MutableAppFeatures>>? OnDelete;

    /// <summary>
    /// The ScopeTimes values are copied into the target's own objects, and the signals are refilled
    /// with copies, so source and target share no editable object afterwards.
    /// </summary>
    public void CopyTo(MutableAppFeatures target)
    {
        // Copying into the target's existing ScopeTimes, rather than assigning new ones, keeps the
        // handlers the target attached to them, so the target still forwards nested changes.
        AbilityDistributeRoles.CopyTo(target.AbilityDistributeRoles);
        AbilityGhostVotes.CopyTo(target.AbilityGhostVotes);
        AbilityPointing.CopyTo(target.AbilityPointing);
        // Plain values go through the target's setters, so each value that differs raises one
        // PropertyChanged on the target.
        target.IsHidden = IsHidden;
        target.Multiplier = Multiplier;
        PlayerOpenEyes.CopyTo(target.PlayerOpenEyes);
        target.SwapRevealToken = SwapRevealToken;
        target.IsSwapRevealToken = IsSwapRevealToken;
        target.Selection = Selection;
        SignalGrimoire.CopyTo(target.SignalGrimoire);
        target.Signals.Clear();
        // Each copy takes Value, Direction and CardTimes from its source and is built with the
        // one-argument MutableSignal constructor.
        target.Signals.AddRange(Signals.Select(signal =>
        {
            MutableSignal copy = new(signal.Value) { Direction = signal.Direction };
            signal.CardTimes.CopyTo(copy.CardTimes);
            return copy;
        }));
    }

    /// <summary>
    /// propertyName falls back to the caller's member name when omitted; every caller here passes
    /// an explicit name.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // Uses the type's default equality, so assigning the current value raises nothing; for the
        // ScopeTimes properties this check also decides whether the instance is replaced.
        if (EqualityComparer<T>.Default.Equals(field, value))
            return;
        field = value;
        OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Specials of any other type are ignored. A later BagDisabled, BagDuplicate or Multiplier
    /// special overwrites the value set by an earlier one.
    /// </summary>
    private void Initialize(IEnumerable<ISpecial> specialFeatures, ReminderToken? firstGlobalReminder)
    {
        foreach (var special in specialFeatures)
        {
            switch (special)
            {
                case DistributeRoles r:
                    SetDictionary(r, AbilityDistributeRoles);
                    break;

                case GhostVotes r:
                    SetDictionary(r, AbilityGhostVotes);
                    break;

                case Pointing r:
                    SetDictionary(r, AbilityPointing);
                    break;

                case OpenEyes r:
                    // A special with no Time ORs None with itself and changes nothing; times A
                    // then B leave None as A | B.
                    PlayerOpenEyes.None |= r.Time ?? PlayerOpenEyes.None;
                    break;

                case ReplaceCharacter:
                {
                    // ??= keeps a token text that is already set. Otherwise it uses the first
                    // global reminder's text, or stays null, so ToImmutable writes "Is The " plus
                    // the parent's name, which isn't set yet while the parent is being built.
                    SwapRevealToken ??= firstGlobalReminder?.Text;
                    IsSwapRevealToken = true;
                    break;
                }
                case BagDisabled:
                    Selection = SelectionRule.Disabled;
                    break;

                case BagDuplicate:
                    Selection = SelectionRule.Duplicates;
                    break;

                case Card r:
                    AddSignal(r);
                    break;

                case Grimoire grimoire:
                    SetDictionary(grimoire, SignalGrimoire);
                    break;

                case Player r:
                    AddSignal(r);
                    break;

                case Hidden:
                    IsHidden = true;
                    break;

                case Multiplier r:
                    Multiplier = r.Value;
                    break;
            }
        }
    }

    /// <summary>
    /// Example: a Pointing special with Time null and Global null writes TimeOfDay.All into the
    /// GlobalEnum.None scope; with a Global value, only that scope is written.
    /// </summary>
    private static void SetDictionary<T>(T feature, ScopeTimes scopeTimes)
        where T : ITimeOfDay, IGlobal
    {
        var time = feature.Time ?? TimeOfDay.All;
        if (!feature.Global.HasValue)
        {
            scopeTimes.SetFlag(GlobalEnum.None, time);
            return;
        }

        scopeTimes.SetFlag(feature.Global.Value, time);
    }

    public static void InitDictionary(ScopeTimes scopeTimes)
    {
        // Resets every scope from Townsfolk through Dead to TimeOfDay.None. None is left as it was.
        for (var scope = GlobalEnum.Townsfolk; scope <= GlobalEnum.Dead; scope++)
            scopeTimes.SetValue(scope, TimeOfDay.None);
    }

    /// <summary>
    /// SingleOrDefault finds this value's tracker. Only one can exist per value and direction,
    /// because a tracker is added only when none matches and Signals is empty when Initialize
    /// starts. Repeated Card specials with the same value all write their times into that one
    /// tracker.
    /// </summary>
    private void AddSignal(Card signal)
    {
        var tracker = Signals.SingleOrDefault(s => s.Value == signal.Value && s.Direction == DirectionEnum.Card);
        if (tracker == null)
        {
            tracker = new MutableSignal(signal.Value, false)
            {
                Direction = DirectionEnum.Card
            };
            Signals.Add(tracker);
        }

        SetDictionary(signal, tracker.CardTimes);
    }

    /// <summary>
    /// Works like the Card overload but with DirectionEnum.Player; Player times are stored in
    /// CardTimes as well.
    /// </summary>
    private void AddSignal(Player signal)
    {
        var tracker = Signals.SingleOrDefault(s => s.Value == signal.Value && s.Direction == DirectionEnum.Player);
        if (tracker == null)
        {
            tracker = new MutableSignal(signal.Value, false)
            {
                Direction = DirectionEnum.Player
            };
            Signals.Add(tracker);
        }

        SetDictionary(signal, tracker.CardTimes);
    }

    /// <summary>
    /// Example: a parent named X gives "Is The X"; the name is read when this is called.
    /// </summary>
    public string CreateFirstGlobal() => "Is The " + Parent.Name;
}
