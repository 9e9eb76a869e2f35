/*
 * Holds one editable signal (a text value, a ScopeTimes of card times and a direction) and reports
 * changes through PropertyChanged. Changes inside the current CardTimes are forwarded as a
 * CardTimes change, and that subscription follows whichever ScopeTimes is assigned. AsISpecial
 * turns the signal into ISpecial entries according to Direction, while Delete only announces
 * removal through OnDelete.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Soldenia.ReadWriteScript.Core.Special;
using GlobalEnum = Soldenia.ReadWriteScript.Core.Special.GlobalEnum;

namespace Soldenia.ReadWriteScript.Core.Mutable;

public class MutableSignal : INotifyPropertyChanged, IDeletable<ValueChangedArgs<MutableSignal>>
{
    private string _value = string.Empty;
    private ScopeTimes _cardTimes = new ();
    /// <summary>
    /// Card is the starting direction, so a new signal generates card entries unless Direction is
    /// changed.
    /// </summary>
    private DirectionEnum _direction = DirectionEnum.Card;

    /// <summary>
    /// Keeps the fresh ScopeTimes without the InitDictionary call the other constructor makes.
    /// Value must be set by the caller because it is required.
    /// </summary>
    public MutableSignal()
    {
        CardTimes.PropertyChanged += CardTimes_PropertyChanged;
    }
    
    /// <summary>
    /// SetsRequiredMembers lets callers skip an object initializer because Value is assigned here.
    /// With initDefault, SetValue is called with GlobalEnum.None and TimeOfDay.Night after
    /// InitDictionary, both before the forwarding handler is attached.
    /// </summary>
    [SetsRequiredMembers]
    public MutableSignal(string value, bool initDefault = false)
    {
        Value = value;
        MutableAppFeatures.InitDictionary(CardTimes);
        if (initDefault)
        {
            _cardTimes.SetValue(GlobalEnum.None, TimeOfDay.Night);
        }
        
        // Assigning a new CardTimes later moves this subscription to it.
        CardTimes.PropertyChanged += CardTimes_PropertyChanged;
    }

    private void CardTimes_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(CardTimes));
    }
    
    public required string Value
    {
        get => _value;
        set => SetField(ref _value, value);
    }

    public ScopeTimes CardTimes
    {
        get => _cardTimes;
        // Unsubscribing first keeps a single subscription when the same instance is assigned
        // again: SetField sees no change and the handler is re-added once. The value must not be
        // null, since the resubscribe dereferences it.
        set
        {
            _cardTimes.PropertyChanged -= CardTimes_PropertyChanged;
            SetField(ref _cardTimes, value);
            _cardTimes.PropertyChanged += CardTimes_PropertyChanged;
        }
    }

    public DirectionEnum Direction
    {
        get => _direction;
        set => SetField(ref _direction, value);
    }
    
    public event EventHandler<ValueChangedArgs<MutableSignal>>? OnDelete;
    /// <summary>
    /// Only raises OnDelete; PropertyChanged and OnDelete subscribers stay attached.
    /// </summary>
    public void Delete()
    {
        OnDelete?.Invoke(this, new ValueChangedArgs<MutableSignal>(this));
    }
    

    public event PropertyChangedEventHandler? PropertyChanged;


    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    /// <summary>
    /// None yields an empty sequence, while Card and Player generate from Value and CardTimes. Any
    /// other value, such as a cast integer, throws ArgumentOutOfRangeException.
    /// </summary>
    public IEnumerable<ISpecial> AsISpecial()
    {
        return Direction switch
        {
            DirectionEnum.None => [],
            DirectionEnum.Card => Special.Signal.Card.Generate(Value, CardTimes),
            DirectionEnum.Player => Special.Signal.Player.Generate(Value, CardTimes),
            _ => throw new ArgumentOutOfRangeException()
        };
    }
}
