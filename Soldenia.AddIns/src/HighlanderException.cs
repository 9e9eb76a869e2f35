using System;

namespace Soldenia.AddIns
{
    /// <summary>
    /// Only a parameterless constructor exists; PropertyName is set afterwards and may stay null.
    /// </summary>
    public class HighlanderException : Exception
    {
        /// <summary>
        /// The name of the property.
        /// </summary>
        public string PropertyName { get; set; }
    }
}
