/*
 * Holds one TimeOfDay value per GlobalEnum scope and reports each change through
 * INotifyPropertyChanged. Every write goes through SetField, whether it comes from a property,
 * SetValue, SetFlag, ClearFlag or CopyTo. SetField ignores unchanged values and throws
 * ReadOnlyException for a non-None scope when alternate scopes are disabled. Otherwise it stores
 * the value and raises PropertyChanged with the property's name. GetPairs flattens the seven
 * scopes into scope/time pairs in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using Soldenia.ReadWriteScript.Core.Special;

namespace Soldenia.ReadWriteScript.Core.Mutable;

public class ScopeTimes : INotifyPropertyChanged
{
    /// <summary>
    /// Each field starts at default(TimeOfDay). With alternate scopes disabled, only _none can be
    /// moved away from that through the setters.
    /// </summary>
    private TimeOfDay _none;
    private TimeOfDay _townsfolk;
    private TimeOfDay _outsider;
    private TimeOfDay _minion;
    private TimeOfDay _demon;
    private TimeOfDay _traveller;
    private TimeOfDay _dead;

    /// <summary>
    /// disableOtherScopes is inverted into IsAlternateScopesEnabled, which is fixed for the
    /// object's life. When it is false, every scope except None becomes read-only.
    /// </summary>
    public ScopeTimes(bool disableOtherScopes)
    {
        IsAlternateScopesEnabled = !disableOtherScopes;
    }

    /// <summary>
    /// The parameterless form leaves all scopes writable.
    /// </summary>
    public ScopeTimes() : this(false)
    {
    }

    public TimeOfDay None
    {
        get => _none;
        // None passes true, so it stays writable whatever the constructor chose.
        set => SetField(ref _none, value, true);
    }

    public TimeOfDay Townsfolk
    {
        get => _townsfolk;
        // A write here throws ReadOnlyException only if the value differs, because SetField checks
        // equality before permission.
        set => SetField(ref _townsfolk, value, IsAlternateScopesEnabled);
    }

    public TimeOfDay Outsider
    {
        get => _outsider;
        set => SetField(ref _outsider, value, IsAlternateScopesEnabled);
    }

    public TimeOfDay Minion
    {
        get => _minion;
        set => SetField(ref _minion, value, IsAlternateScopesEnabled);
    }

    public TimeOfDay Demon
    {
        get => _demon;
        set => SetField(ref _demon, value, IsAlternateScopesEnabled);
    }

    public TimeOfDay Traveller
    {
        get => _traveller;
        set => SetField(ref _traveller, value, IsAlternateScopesEnabled);
    }

    public TimeOfDay Dead
    {
        get => _dead;
        set => SetField(ref _dead, value, IsAlternateScopesEnabled);
    }

    public bool IsAlternateScopesEnabled { get; }

    /// <summary>
    /// Replaces the scope's whole value through its property, so the same read-only check and
    /// change event apply. A GlobalEnum value outside the seven cases throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void SetValue(GlobalEnum scope, TimeOfDay time)
    {
        switch (scope)
        {
            case GlobalEnum.None:
                None = time;
                break;
            case GlobalEnum.Townsfolk:
                Townsfolk = time;
                break;
            case GlobalEnum.Outsider:
                Outsider = time;
                break;
            case GlobalEnum.Minion:
                Minion = time;
                break;
            case GlobalEnum.Demon:
                Demon = time;
                break;
            case GlobalEnum.Traveller:
                Traveller = time;
                break;
            case GlobalEnum.Dead:
                Dead = time;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
        }
    }

    /// <summary>
    /// Adds bits to the scope's current value: a scope holding A, given B, ends with A|B. Adding
    /// bits that are already set leaves the value equal, so nothing is raised and a read-only scope
    /// does not throw.
    /// </summary>
    public void SetFlag(GlobalEnum scope, TimeOfDay time)
    {
        switch (scope)
        {
            case GlobalEnum.None:
                None |= time;
                break;
            case GlobalEnum.Townsfolk:
                Townsfolk |= time;
                break;
            case GlobalEnum.Outsider:
                Outsider |= time;
                break;
            case GlobalEnum.Minion:
                Minion |= time;
                break;
            case GlobalEnum.Demon:
                Demon |= time;
                break;
            case GlobalEnum.Traveller:
                Traveller |= time;
                break;
            case GlobalEnum.Dead:
                Dead |= time;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
        }
    }

    /// <summary>
    /// Removes bits by masking with the complement, so A|B cleared of B leaves A. Clearing bits
    /// that are not set changes nothing, raises nothing and never throws ReadOnlyException.
    /// </summary>
    public void ClearFlag(GlobalEnum scope, TimeOfDay time)
    {
        switch (scope)
        {
            case GlobalEnum.None:
                None &= ~time;
                break;
            case GlobalEnum.Townsfolk:
                Townsfolk &= ~time;
                break;
            case GlobalEnum.Outsider:
                Outsider &= ~time;
                break;
            case GlobalEnum.Minion:
                Minion &= ~time;
                break;
            case GlobalEnum.Demon:
                Demon &= ~time;
                break;
            case GlobalEnum.Traveller:
                Traveller &= ~time;
                break;
            case GlobalEnum.Dead:
                Dead &= ~time;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(scope), scope, null);
        }
    }

    /// <summary>
    /// Pairs come out in the fixed order None, Townsfolk, Outsider, Minion, Demon, Traveller, Dead.
    /// The result is an array built at call time, so later changes to the scopes do not show in it.
    /// </summary>
    public IEnumerable<KeyValuePair<GlobalEnum?, TimeOfDay?>> GetPairs(bool isCombined)
    {
        var list = new List<KeyValuePair<GlobalEnum?, TimeOfDay?>>();
        list.AddRange(GetPairs(None, GlobalEnum.None, isCombined));
        list.AddRange(GetPairs(Townsfolk, GlobalEnum.Townsfolk, isCombined));
        list.AddRange(GetPairs(Outsider, GlobalEnum.Outsider, isCombined));
        list.AddRange(GetPairs(Minion, GlobalEnum.Minion, isCombined));
        list.AddRange(GetPairs(Demon, GlobalEnum.Demon, isCombined));
        list.AddRange(GetPairs(Traveller, GlobalEnum.Traveller, isCombined));
        list.AddRange(GetPairs(Dead, GlobalEnum.Dead, isCombined));
        return list.ToArray();
    }

    /// <summary>
    /// A time equal to TimeOfDay.All yields a single pair with a null time, standing for the whole
    /// scope; for example, Demon = All gives (Demon, null). Any other value is split by AsFlags,
    /// with isCombined passed through, into one pair per returned time under the same key. A null
    /// time counts as All, and the None scope is keyed as null.
    /// </summary>
    private static IEnumerable<KeyValuePair<GlobalEnum?, TimeOfDay?>>
        GetPairs(TimeOfDay? time, GlobalEnum? scope, bool isCombined)
    {
        time ??= TimeOfDay.All;

        if (scope is GlobalEnum.None)
            scope = null;

        if (time != TimeOfDay.All)
            return time.Value.AsFlags(isCombined).Select(t=>new KeyValuePair<GlobalEnum?, TimeOfDay?>(scope, t));
        
        return new[] { new KeyValuePair<GlobalEnum?, TimeOfDay?>(scope, null) };

    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void SetField<T>(ref T field, T value, bool allowSet, [CallerMemberName] string? propertyName = null)
    {
        // Comparing first means a read-only scope accepts a write of its current value, which lets
        // CopyTo and the flag calls succeed when they change nothing.
        if (EqualityComparer<T>.Default.Equals(field, value)) return;
        // The message names the property, because propertyName is filled in by the calling setter.
        if (!allowSet)
            throw new ReadOnlyException(propertyName + " can't be set due to scopes being disabled");
        field = value;
        OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Copies all seven scopes through the target's setters, so the target raises PropertyChanged
    /// for each value that differs. If the target's alternate scopes are disabled, the copy throws
    /// at the first differing non-None scope, and the scopes before it in the order stay copied.
    /// </summary>
    public void CopyTo(ScopeTimes target)
    {
        target.None = None;
        target.Townsfolk = Townsfolk;
        target.Outsider = Outsider;
        target.Minion = Minion;
        target.Demon = Demon;
        target.Traveller = Traveller;
        target.Dead = Dead;
    }
}
