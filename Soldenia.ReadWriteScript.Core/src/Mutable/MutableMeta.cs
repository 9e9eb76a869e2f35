/*
 * Holds a script's editable meta entry (name, author, logo and background strings, a title flag,
 * almanac text and three tracked lists of night-order characters and bootleg rules) and reports
 * edits through PropertyChanged. Scalar setters go through SetField. List additions, removals and
 * reorders, and property changes of listed items, are forwarded as a change of the owning list's
 * property, but only on an instance built with the character-array constructor. CopyTo and
 * MakeCopy move state into another instance. ToImmutable projects the state to a Meta, which
 * IsChanged compares against a given snapshot.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Soldenia.ReadWriteScript.Core.Special;
using GlobalEnum = Soldenia.ReadWriteScript.Core.Special.GlobalEnum;

namespace Soldenia.ReadWriteScript.Core.Mutable;

public class MutableMeta : INotifyPropertyChanged
{
    /// <summary>
    /// An object initializer runs after the constructor body, so replacing a list this way discards
    /// the list that the wiring constructor subscribed to.
    /// </summary>
    [JsonProperty("firstNight")]
    public TrackedList<MutableCharacter> FirstNight { get; init; } = new();

    [JsonProperty("otherNight")]
    public TrackedList<MutableCharacter> OtherNight { get; init; } = new();

    [JsonProperty("bootlegger")]
    public TrackedList<BootlegRule> Bootlegger { get; init; } = new();
    
    public MutableMeta()
    {
        
    }
    
    public MutableMeta(MutableCharacter[] characters, IEnumerable<string> firstNight, IEnumerable<string> otherNight)
    {
        // Handlers are attached before the initial fill, so every item of the lists gets its
        // per-item subscription. Only this constructor wires the lists; the parameterless one leaves
        // them unobserved.
        FirstNight.ItemAdded += FirstNight_ItemAdded;
        FirstNight.ItemRemoved += FirstNight_ItemRemoved;
        FirstNight.OrderChanged += FirstNight_OrderChanged;
        OtherNight.ItemAdded += OtherNight_ItemAdded;
        OtherNight.ItemRemoved += OtherNight_ItemRemoved;
        OtherNight.OrderChanged += OtherNight_OrderChanged;
        Bootlegger.ItemAdded += Bootlegger_ItemAdded;
        Bootlegger.ItemRemoved += Bootlegger_ItemRemoved;
        Bootlegger.OrderChanged += Bootlegger_OrderChanged;
        // First pass: the given ids are added in their order, each resolved to the first character
        // with that Id. An id with no matching character is dropped.
        FirstNight.AddRange(firstNight.Select(id => characters.FirstOrDefault(c => c.Id == id)).Where(c => c != null)!);
        OtherNight.AddRange(otherNight.Select(id => characters.FirstOrDefault(c => c.Id == id)).Where(c => c != null)!);
        // Second pass: characters not already placed whose night value is at least 1 are appended
        // in ascending order of that value, and OrderBy is stable, so ties keep array order.
        // Example: A(FirstNight 2), B(1), C(0) with ids [C, x] give C from the first pass (x
        // matches nothing), then B, A. C is included despite its 0 because it was named
        // explicitly.
        FirstNight.AddRange(characters.Where(c => !FirstNight.Contains(c)).Where(c => c.FirstNight >= 1).OrderBy(c => c.FirstNight));
        OtherNight.AddRange(characters.Where(c => !OtherNight.Contains(c)).Where(c => c.OtherNight >= 1).OrderBy(c => c.OtherNight));
    }

    /// <summary>
    /// Reorders, additions, removals and rule property changes all surface as one Bootlegger
    /// property change, so listeners re-read the whole list.
    /// </summary>
    private void Bootlegger_OrderChanged(object? sender, ValueChangedArgs<TrackedList<BootlegRule>> e)
    {
        OnPropertyChanged(nameof(Bootlegger));
    }

    private void Bootlegger_ItemRemoved(object? sender, ValueChangedArgs<BootlegRule> e)
    {
        OnPropertyChanged(nameof(Bootlegger));
        // Unhooks the item carried in the event args, so a rule taken out of the list stops
        // reporting into this meta.
        e.NewValue.PropertyChanged -= BootlegRule_PropertyChanged;
    }
    private void Bootlegger_ItemAdded(object? sender, ValueChangedArgs<BootlegRule> e)
    {
        OnPropertyChanged(nameof(Bootlegger));
        // Each added rule is observed, so editing the rule itself also marks Bootlegger as
        // changed.
        e.NewValue.PropertyChanged += BootlegRule_PropertyChanged;
    }

    private void BootlegRule_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(Bootlegger));
    }

    private void OtherNight_OrderChanged(object? sender, ValueChangedArgs<TrackedList<MutableCharacter>> e)
    {
        OnPropertyChanged(nameof(OtherNight));
    }

    private void OtherNight_ItemRemoved(object? sender, ValueChangedArgs<MutableCharacter> e)
    {
        OnPropertyChanged(nameof(OtherNight));
        e.NewValue.PropertyChanged -= OtherNightCharacter_PropertyChanged;
    }
    
    private void OtherNight_ItemAdded(object? sender, ValueChangedArgs<MutableCharacter> e)
    {
        OnPropertyChanged(nameof(OtherNight));
        e.NewValue.PropertyChanged += OtherNightCharacter_PropertyChanged;
    }

    /// <summary>
    /// A character present in both night lists is subscribed by each, so one edit to it raises both
    /// FirstNight and OtherNight.
    /// </summary>
    private void OtherNightCharacter_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(OtherNight));
    }

    private void FirstNight_OrderChanged(object? sender, ValueChangedArgs<TrackedList<MutableCharacter>> e)
    {
        OnPropertyChanged(nameof(FirstNight));
    }

    private void FirstNight_ItemRemoved(object? sender, ValueChangedArgs<MutableCharacter> e)
    {
        OnPropertyChanged(nameof(FirstNight));
        e.NewValue.PropertyChanged -= FirstNightCharacter_PropertyChanged;
    }

    private void FirstNight_ItemAdded(object? sender, ValueChangedArgs<MutableCharacter> e)
    {
        OnPropertyChanged(nameof(FirstNight));
        e.NewValue.PropertyChanged += FirstNightCharacter_PropertyChanged;
    }

    private void FirstNightCharacter_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(FirstNight));
    }

    /// <summary>
    /// Only the literal "_meta" is accepted; any other value, including one read from JSON through
    /// this private setter, throws InvalidDataException. Assigning "_meta" again raises nothing
    /// because SetField sees no change.
    /// </summary>
    [JsonProperty("id", Required = Required.Always)]
    public string Id
    {
        get => _id;
        private set
        {
            if (value != "_meta")
            {
                throw new InvalidDataException("Invalid id");
            }

            SetField(ref _id, value);
        }
    }

    [JsonProperty("name", Required = Required.Always)]
    public required string Name
    {
        get => _name;
        set => SetField(ref _name, value);
    }

    [JsonProperty("author")]
    public string? Author
    {
        get => _author;
        set => SetField(ref _author, value);
    }
    
    [JsonProperty("logo")]
    public string? Logo
    {
        get => _logo;
        set => SetField(ref _logo, value);
    }
    [JsonProperty("background")]
    public string? Background
    {
        get => _background;
        set => SetField(ref _background, value);
    }

    public bool IsHideTitle
    {
        get => _isHideTitle;
        set => SetField(ref _isHideTitle, value);
    }
    
    public string? Almanac
    {
        get => _almanac;
        set => SetField(ref _almanac, value);
    }
    
    public string? AlmanacData
    {
        get => _almanacData;
        set => SetField(ref _almanacData, value);
    }
    
    private string? _author;
    private string? _logo;
    private string? _background;
    private bool _isHideTitle;
    private string? _almanac;
    private string? _almanacData;
    
    /// <summary>
    /// Builds a new instance on every access through the parameterless constructor, so its lists
    /// are unobserved. Name has to be given here because it is required.
    /// </summary>
    public static MutableMeta Default => new()
    {
        Name = "loading..."
    };

    public event PropertyChangedEventHandler? PropertyChanged;
    private string _id = "_meta";
    private string _name = "";

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns false and raises nothing when the value equals the current one under the type's
    /// default comparer. CallerMemberName supplies the property name for the event.
    /// </summary>
    private bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    /// <summary>
    /// The copy comes from Default, so later list edits on it raise no PropertyChanged. Id needs no
    /// copying since it can only hold "_meta".
    /// </summary>
    public MutableMeta MakeCopy()
    {
        var meta = MutableMeta.Default;
        CopyTo(meta);
        return meta;
    }
    
    /// <summary>
    /// Scalars go through the target's setters, so the target raises PropertyChanged only for
    /// values that differ. Each list is cleared before refilling, so the target ends with this
    /// instance's items in this order rather than appended to its old ones.
    /// </summary>
    public void CopyTo(MutableMeta meta)
    {
        meta.Name = Name;
        meta.Author = Author;
        meta.Background = Background;
        meta.Logo = Logo;
        meta.IsHideTitle = IsHideTitle;
        meta.Almanac = Almanac;
        meta.AlmanacData = AlmanacData;
        
        meta.Bootlegger.Clear();
        meta.Bootlegger.AddRange(Bootlegger);
        meta.FirstNight.Clear();
        meta.FirstNight.AddRange(FirstNight);
        meta.OtherNight.Clear();
        meta.OtherNight.AddRange(OtherNight);
    }

    /// <summary>
    /// The lists become read-only sequences of ids or rule strings in their current order.
    /// AlmanacData is not carried over. A false IsHideTitle becomes null, so false and unset
    /// produce the same Meta.
    /// </summary>
    public Meta ToImmutable()
    {
        return new Meta
        {
            Name = Name,
            Author = Author,
            Background = Background,
            Logo = Logo,
            Bootlegger = new ReadOnlyCollection<string>(Bootlegger.Select(b => b.Rule).ToList()),
            FirstNight = FirstNight.Select(c => c.Id).ToArray().AsReadOnly(),
            OtherNight = OtherNight.Select(c => c.Id).ToArray().AsReadOnly(),
            Almanac = Almanac,
            IsHideTitle = IsHideTitle ? true : null
        };
    }

    /// <summary>
    /// Builds a fresh snapshot on each call and returns true when meta.IsSame reports a difference.
    /// Edits to AlmanacData alone never affect the snapshot and so never count here.
    /// </summary>
    public bool IsChanged(Meta meta)
    {
        return !meta.IsSame(ToImmutable());
    }

}
