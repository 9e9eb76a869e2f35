/*
 * Holds a script's meta data, character list and error messages as an object that UI bindings can
 * watch. Each property setter goes through SetField, which raises PropertyChanged only when the
 * new value differs under the type's default equality. Errors is left out of Newtonsoft JSON
 * output. The List constructor wraps its arguments in read-only views and passes them to the main
 * constructor.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Soldenia.ReadWriteScript.Core;

public class BotcScript : INotifyPropertyChanged
{
    public BotcScript(Meta meta, ReadOnlyCollection<Character> characters, ReadOnlyCollection<string>? errors = null)
    {
        _characters = characters;
        _metaInformation = meta;
        // A null errors argument becomes an empty collection, so Errors starts out non-null.
        _errors = errors ?? ReadOnlyCollection<string>.Empty;
    }

    public BotcScript(Meta metaInformation, List<Character> characters, List<string>? errors = null) : this(metaInformation, characters.AsReadOnly(), errors?.AsReadOnly()){}

    [JsonIgnore]
    public ReadOnlyCollection<string> Errors
    {
        get => _errors;
        set => SetField(ref _errors, value);
    }
    private ReadOnlyCollection<string> _errors;


    public Meta Meta
    {
        get => _metaInformation;
        set => SetField(ref _metaInformation, value);
    }
    private Meta _metaInformation;


    public ReadOnlyCollection<Character> Characters
    {
        get => _characters;
        set => SetField(ref _characters, value);
    }
    private ReadOnlyCollection<Character> _characters;

    /// <summary>
    /// Builds a new instance on each access, so callers cannot share or alter one common default.
    /// </summary>
    public static BotcScript Default => new(Meta.Default, new List<Character> { Character.Default });

    #region Properties

    public event PropertyChangedEventHandler? PropertyChanged;

    private  void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private  bool SetField<T>(ref T field,  T value, [CallerMemberName] string? propertyName = null)
    {
        // For ReadOnlyCollection this compares references, so assigning a new wrapper over the
        // same list still raises the event.
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        // Raised after the assignment, so handlers read the new value.
        OnPropertyChanged(propertyName);
        return true;
    }
    #endregion
}
