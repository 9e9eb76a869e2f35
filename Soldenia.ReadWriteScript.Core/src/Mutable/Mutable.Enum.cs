/*
 * Declares SelectionRule; Default is member zero, so unset values read Default.
 */
namespace Soldenia.ReadWriteScript.Core.Mutable;

public enum SelectionRule
{
	Default,
	Disabled,
	Duplicates
}
