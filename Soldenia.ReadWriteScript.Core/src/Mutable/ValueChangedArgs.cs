/*
 * Event arguments carrying one value: the item or list an event concerns.
 */
using System;

namespace Soldenia.ReadWriteScript.Core.Mutable;

public class ValueChangedArgs<T> : EventArgs
{
    public ValueChangedArgs(T newValue)
    {
        NewValue = newValue;
    }

    public T NewValue { get; }
}
