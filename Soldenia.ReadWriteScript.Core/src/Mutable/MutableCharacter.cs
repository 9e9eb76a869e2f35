/*
 * Holds an editable character and turns it into the immutable Character. Every scalar setter goes
 * through SetField, which raises PropertyChanged only when the value differs. The Reminders and
 * Image lists and the MutableAppFeatures object pass their own events on as a change of the whole
 * property. Each token is watched while it sits in Reminders, so editing a token also counts as a
 * Reminders change. MakeCopy and CopyTo move state between instances, while ToImmutable and
 * IsChanged compare the editor's state with a saved Character, drawing jinxes from a separate
 * MutableJinx collection.
 */
using System.Collections.Immutable;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Soldenia.ReadWriteScript.Core.Special;

namespace Soldenia.ReadWriteScript.Core.Mutable;

public record MutableCharacter : ICharacter, IDeletable<ValueChangedArgs<MutableCharacter>>, INotifyPropertyChanged
{

    /// <summary>
    /// Raised by Delete with this character as the value; the character itself detaches nothing, so
    /// any removal is up to the listeners.
    /// </summary>
    public event EventHandler<ValueChangedArgs<MutableCharacter>>? OnDelete; 
    private string _id;
    private string _edition;
    private string _name;
    private string _ability;
    private string _firstNightReminder;
    private string _otherNightReminder;
    private double? _firstNight;
    private double? _otherNight;
    private TeamEnum? _team = null;
    private bool? _setup;
    private AmyType? _amyInfo = null;
    private bool? _isPublicAction = null;
    private string _flavor = null!;
    /// <summary>
    /// Both lists exist as soon as the instance does, so each constructor can attach handlers
    /// before any item arrives.
    /// </summary>
    private readonly TrackedList<ReminderToken> _reminders = new();
    private readonly TrackedList<string> _image = new();

    private readonly MutableAppFeatures _mutableAppFeatures;


    public MutableCharacter()
    {
        // This constructor builds the features object from the character alone, with no specials
        // and no global token passed in.
        MutableAppFeatures = new MutableAppFeatures(this);
        Reminders.ItemAdded += Reminders_ItemAdded;
        Reminders.ItemRemoved += Reminders_ItemRemoved;
        Reminders.OrderChanged += Reminders_OrderChanged;
        
        Image.ItemAdded += Image_ItemAdded;
        Image.ItemRemoved += Image_ItemRemoved;
        Image.OrderChanged += Image_OrderChanged;  
        
        MutableAppFeatures.PropertyChanged += MutableAppFeatures_PropertyChanged;
    }

    /// <summary>
    /// Any change inside the features object is reported as one change of the MutableAppFeatures
    /// property.
    /// </summary>
    private void MutableAppFeatures_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(MutableAppFeatures));
    }
    private void Image_OrderChanged(object sender, ValueChangedArgs<TrackedList<string>> e)
    {
        OnPropertyChanged(nameof(Image));
    }

    private void Image_ItemRemoved(object sender, ValueChangedArgs<string> e)
    {
        OnPropertyChanged(nameof(Image));
    }

    private void Image_ItemAdded(object sender, ValueChangedArgs<string> e)
    {
        OnPropertyChanged(nameof(Image));
    }

    private void Reminders_OrderChanged(object sender, ValueChangedArgs<TrackedList<ReminderToken>> e)
    {
        OnPropertyChanged(nameof(Reminders));
    }

    private void Reminders_ItemRemoved(object sender, ValueChangedArgs<ReminderToken> e)
    {
        OnPropertyChanged(nameof(Reminders));
        // Unhooks the token that left the list, taken from NewValue, so later edits to it no
        // longer report a Reminders change.
        e.NewValue.PropertyChanged -= ReminderModified;
    }

    private void Reminders_ItemAdded(object sender, ValueChangedArgs<ReminderToken> e)
    {
        OnPropertyChanged(nameof(Reminders));
        // Watching each added token turns an edit inside a token into a Reminders change through
        // ReminderModified.
        e.NewValue.PropertyChanged += ReminderModified;
    }

    /// <summary>
    /// Whatever property of a token changed, the character reports only Reminders.
    /// </summary>
    private void ReminderModified(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(Reminders));
    }

    public MutableCharacter(IEnumerable<string> reminders, IEnumerable<string> remindersGlobal, IEnumerable<ISpecial> specialFeatures)
    {
        // The list handlers are attached first, so ReminderModified is hooked to the initial tokens
        // too; nothing can subscribe to this character yet, so their events reach no one.
        Reminders.ItemAdded += Reminders_ItemAdded;
        Reminders.ItemRemoved += Reminders_ItemRemoved;
        Reminders.OrderChanged += Reminders_OrderChanged;
        Image.ItemAdded += Image_ItemAdded;
        Image.ItemRemoved += Image_ItemRemoved;
        Image.OrderChanged += Image_OrderChanged;  
        // Local reminders are added before global ones, so every local token built here comes
        // before every global one, and each token gets this character as Parent.
        Reminders.AddRange(reminders.Select(text => new ReminderToken()
        {
            IsGlobal = false,
            Parent = this,
            Text = text,
        })); 
        Reminders.AddRange(remindersGlobal.Select(text => new ReminderToken()
        {
            IsGlobal = true,
            Parent = this,
            Text = text,
        }));
        // Built after the tokens exist so it can take the first global token, or null when
        // remindersGlobal is empty.
        MutableAppFeatures = new MutableAppFeatures(this, specialFeatures, Reminders.FirstOrDefault(rt => rt.IsGlobal));
        MutableAppFeatures.PropertyChanged += MutableAppFeatures_PropertyChanged;
    }

    public required string Id
    {
        get => _id; 
        set => SetField(ref _id, value);
    }

    public required string Edition
    {
        get => _edition; 
        set => SetField(ref _edition, value);
    }

    public required string Name
    {
        get => _name; 
        set => SetField(ref _name, value);
    }

    public string? FirstNightReminder
    {
        get => _firstNightReminder; 
        set => SetField(ref _firstNightReminder, value);
    }

    public string? OtherNightReminder
    {
        get => _otherNightReminder; 
        set => SetField(ref _otherNightReminder, value);
    }

    public double? FirstNight
    {
        get => _firstNight; 
        set => SetField(ref _firstNight, value);
    }

    public double? OtherNight
    {
        get => _otherNight; 
        set => SetField(ref _otherNight, value);
    }

    public TeamEnum? Team
    {
        get => _team; 
        set {
            if (SetField(ref _team, value))
            {
                // SortInfo is derived from Team, so a Team value that actually changed also
                // reports SortInfo.
                OnPropertyChanged(nameof(SortInfo));
            }
        }
    }

    public TrackedList<ReminderToken> Reminders
    {
        get => _reminders;
        // Init stores the given list instance in place of the one created with the field.
        init => _reminders = value;
    }

    public bool? Setup
    {
        get => _setup; 
        set => SetField(ref _setup, value);
    }

    public required string Ability
    {
        get => _ability; 
        set => SetField(ref _ability, value);
    }

    /// <summary>
    /// Init fills this character's own list, which keeps the handlers that relay its edits.
    /// </summary>
    public TrackedList<string> Image
    {
        get => _image;
        init => _image.AddRange(value);
    }

    public MutableAppFeatures MutableAppFeatures
    {
        get => _mutableAppFeatures;
        init => _mutableAppFeatures = value;
    }


    /// <summary>
    /// The interface sees the same tracked list, exposed read-only.
    /// </summary>
    IReadOnlyList<string> ICharacter.Image => Image;

    public string? Flavor
    {
        get => _flavor; 
        set => SetField(ref _flavor, value);
    }

    /// <summary>
    /// Unofficial characters get SortType.None; any other Team, null included, is sorted by
    /// GetSortType.
    /// </summary>
    public SortType SortInfo => Team is not TeamEnum.Unofficial ? this.GetSortType() : SortType.None;
    public AmyType? AmyInfo
    {
        get => _amyInfo; 
        set => SetField(ref _amyInfo, value);
    }

    public bool? IsPublicAction
    {
        get => _isPublicAction; 
        set => SetField(ref _isPublicAction, value);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// The list and features relays pass an explicit name; setters rely on the caller's member
    /// name.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Uses the default equality for T, so assigning an equal value raises nothing; Team uses the
    /// returned flag to decide whether to report SortInfo as well.
    /// </summary>
    private bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    public MutableCharacter MakeCopy()
    {
        // Default builds a new instance on every read, so the copy starts with its own lists and
        // features object.
        var character = Default;
        CopyTo(character);
        return character;
    }
    
    /// <summary>
    /// Placeholder values fill the required members; MakeCopy overwrites each of them through
    /// CopyTo.
    /// </summary>
    public static MutableCharacter Default => new (){Id = "default", Edition = "", Name = "loading...", Ability = "loading..."};
    

    public void Delete()
    {
        OnDelete?.Invoke(this, new ValueChangedArgs<MutableCharacter>(this));
    }

    public void CopyTo(MutableCharacter target)
    {
        // Scalar assignments on target raise a notice only where the value differs from target's
        // current one.
        target.Id = Id;
        target.Ability = Ability;
        target.AmyInfo = AmyInfo;
        target.Edition = Edition;
        // Target's lists are cleared and refilled rather than replaced, so its handlers stay
        // attached; each reminder goes through Clone with target as the argument instead of being
        // added as is.
        target.Reminders.Clear();
        target.Reminders.AddRange(Reminders.Select(r => r.Clone(target)));
        target.FirstNightReminder = FirstNightReminder;
        target.OtherNightReminder = OtherNightReminder;
        target.FirstNight = FirstNight;
        target.OtherNight = OtherNight;
        target.Team = Team;
        target.Image.Clear();
        target.Image.AddRange(Image);
        target.IsPublicAction = IsPublicAction;
        target.Flavor = Flavor;
        target.Setup = Setup;
        target.Name = Name;
        // The features are copied by the features object itself into target's existing instance.
        MutableAppFeatures.CopyTo(target.MutableAppFeatures);
    }

    public Character ToImmutable(IEnumerable<MutableJinx>? jinxes = null)
    {
        // A null argument becomes an empty set, which leaves Jinxes empty.
        jinxes ??= [];
        ImmutableArray<string> globalReminders;
        // With the swap flag set, a swap token is put first: for global texts ["G"] and
        // SwapRevealToken "S", RemindersGlobal becomes ["S", "G"]. Without the flag it is just
        // ["G"].
        if (MutableAppFeatures.IsSwapRevealToken)
        {
            if (!string.IsNullOrEmpty(MutableAppFeatures.SwapRevealToken))
            {
                globalReminders = [MutableAppFeatures.SwapRevealToken, ..Reminders.Where(r => r.IsGlobal).Select(r => r.Text)];
            }
            else
            {
                // The flag is set but the token text is empty, so CreateFirstGlobal supplies the
                // first entry.
                globalReminders = [MutableAppFeatures.CreateFirstGlobal(), ..Reminders.Where(r => r.IsGlobal).Select(r => r.Text)];
            }
        }
        else
        {
            globalReminders = [..Reminders.Where(r => r.IsGlobal).Select(r => r.Text)];
        }
        
        // Jinxes keeps only entries whose Parent equals this Id, mapping Child to Id and Rule to
        // Reason; Reminders keeps only the texts of non-global tokens.
        return new Character()
        {
            Ability = Ability,
            AmyInfo = AmyInfo,
            Edition = Edition,
            FirstNight = FirstNight,
            FirstNightReminder = FirstNightReminder,
            Flavor = Flavor,
            Id = Id,
            Image = [..Image],
            IsPublicAction = IsPublicAction,
            Jinxes = [..jinxes.Where(j => j.Parent == Id).Select(j => new Jinx(){Id = j.Child, Reason = j.Rule})],
            Name = Name,
            OtherNight = OtherNight,
            OtherNightReminder = OtherNightReminder,
            Reminders = [..Reminders.Where(r => !r.IsGlobal).Select(r => r.Text)],
            RemindersGlobal = globalReminders,
            Setup = Setup,
            SpecialFeatures = [..MutableAppFeatures.AsISpecials()], 
            Team = Team,
        };
    }

    public bool IsChanged(Character oldCharacter, IEnumerable<MutableJinx> jinxes)
    {
        // Rebuilds a full Character on each call and reports true when IsSame says it differs from
        // oldCharacter.
        return !oldCharacter.IsSame(ToImmutable(jinxes));
    }
}
