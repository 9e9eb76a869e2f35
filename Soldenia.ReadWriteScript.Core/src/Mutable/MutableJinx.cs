/*
 * Holds an editable jinx between a parent Id and a child Id, raising PropertyChanged when Child or
 * Rule changes; MutableCharacter.ToImmutable selects jinxes by Parent.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Soldenia.ReadWriteScript.Core.Mutable;

public class MutableJinx : INotifyPropertyChanged, IDeletable<ValueChangedArgs<MutableJinx>>
{
    /// <summary>
    /// Parent is fixed when the jinx is created and raises no notice.
    /// </summary>
    public string Parent { get; init; }

    public string Child
    {
        get => _child;
        set => SetField(ref _child, value);
    }

    public string Rule
    {
        get =>  _rule;
        set => SetField(ref _rule, value);
    }
    private string _rule = string.Empty;
    
    /// <summary>
    /// Starts as the placeholder character's Id, which is read from a freshly built
    /// MutableCharacter.Default.
    /// </summary>
    private string _child = MutableCharacter.Default.Id;

    public MutableJinx(string reason, string parent, string child)
    {
        Parent = parent;
        Rule = reason;
        Child = child;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return;
        field = value;
        OnPropertyChanged(propertyName);
    }

    public event EventHandler<ValueChangedArgs<MutableJinx>>? OnDelete; 
    public void Delete()
    {
        // Subscribers are dropped before OnDelete fires, so edits made after deletion notify no
        // one.
        PropertyChanged = null;
        OnDelete?.Invoke(this, new ValueChangedArgs<MutableJinx>(this));

    }
}
