/*
 * Declares DirectionEnum and IDeletable, which pairs a Delete method with an OnDelete event.
 */
using System;

namespace Soldenia.ReadWriteScript.Core.Mutable;

public enum DirectionEnum
{
	None,
	Card,
	Player
}

public interface IDeletable<T> where T: EventArgs
{
	public event EventHandler<T> OnDelete;
	public void Delete();
}
