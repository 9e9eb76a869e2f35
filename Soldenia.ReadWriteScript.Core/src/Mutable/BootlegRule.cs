/*
 * Wraps one editable rule string and reports changes through PropertyChanged and through a
 * RuleChanged event that carries the new text. Every write goes through SetField, which ignores
 * equal values and, once Delete has run, ignores all writes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Soldenia.ReadWriteScript.Core.Mutable;

public class BootlegRule : INotifyPropertyChanged, IDeletable<ValueChangedArgs<BootlegRule>>
{
    private string _rule;
    private bool   IsDeleted { get; set; }
    public BootlegRule(string rule) => _rule = rule;

    public string Rule { get => _rule; set => SetField(ref _rule, value); }

    public event PropertyChangedEventHandler?     PropertyChanged;
    public event EventHandler<ValueChangedArgs<string>>? RuleChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        if (propertyName == nameof(Rule)) RuleChanged?.Invoke(this, new ValueChangedArgs<string>(Rule));
    }

    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (IsDeleted) return;

        if (EqualityComparer<T>.Default.Equals(field, value)) return;
        field = value;
        OnPropertyChanged(propertyName);
    }

    public event EventHandler<ValueChangedArgs<BootlegRule>>? OnDelete;
    public void Delete()
    {
        IsDeleted = true;
        // Subscribers are cleared before OnDelete fires, so no handler hears of a property change
        // after deletion; RuleChanged handlers stay attached but can no longer fire.
        PropertyChanged = null;
        OnDelete?.Invoke(this, new ValueChangedArgs<BootlegRule>(this));
    }
}
