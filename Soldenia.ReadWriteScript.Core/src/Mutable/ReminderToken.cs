/*
 * Represents a reminder token's text and global flag for a parent character, reporting edits both
 * through PropertyChanged and through the typed IsGlobalChanged and TextChanged events. Delete
 * detaches every change listener before announcing removal, and Clone copies the token onto the
 * same or another parent.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Soldenia.ReadWriteScript.Core.Mutable;

public class ReminderToken : INotifyPropertyChanged, IDeletable<ValueChangedArgs<ReminderToken>>
{
    
    public required MutableCharacter Parent { get; init; }

    private bool _isGlobal;
    public required bool IsGlobal
    {
        get => _isGlobal;
        set => SetField(ref _isGlobal, value);
    }
    public required string Text
    {
        get => _text;
        set => SetField(ref _text, value);
    }
    private string _text = "";

    public event EventHandler<ValueChangedArgs<bool>>? IsGlobalChanged;
    public event EventHandler<ValueChangedArgs<string>>? TextChanged;
    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// The typed events fire after PropertyChanged and are matched on the CallerMemberName string,
    /// so these case labels must follow any rename of IsGlobal or Text.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        switch (propertyName)
        {
            case "IsGlobal":
                IsGlobalChanged?.Invoke(this, new ValueChangedArgs<bool>(IsGlobal));
                break;
            case "Text":
                TextChanged?.Invoke(this, new ValueChangedArgs<string>(Text));
                break;
        }
        
    }

    /// <summary>
    /// Equal values raise neither PropertyChanged nor a typed event, so the typed events only
    /// report real changes.
    /// </summary>
    private bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    #region destroy

    public event EventHandler<ValueChangedArgs<ReminderToken>>? OnDelete;

    /// <summary>
    /// Listeners are cleared before OnDelete is raised, so OnDelete handlers get no further change
    /// events from this token. OnDelete itself is kept, so a second call raises it again.
    /// </summary>
    public void Delete()
    {
        PropertyChanged = null;
        TextChanged = null;
        IsGlobalChanged = null;
        OnDelete?.Invoke(this, new ValueChangedArgs<ReminderToken>(this));
    }

    #endregion destroy
    
    /// <summary>
    /// The copy starts with no subscribers of its own. Passing null for newParent keeps this
    /// token's Parent.
    /// </summary>
    public ReminderToken Clone(MutableCharacter? newParent = null)
    {
        return new ReminderToken()
        {
            IsGlobal = IsGlobal,
            Text = Text,
            Parent = newParent ?? Parent
        };
    }
}
