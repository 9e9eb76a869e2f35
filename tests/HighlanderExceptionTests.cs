/*
 * Checks that the property name set on a HighlanderException comes back unchanged from the caught
 * instance.
 */
using Soldenia.AddIns;

namespace Soldenia.Tests;

public class HighlanderExceptionTests
{
    [Fact]
    public void CarriesThePropertyName()
    {
        HighlanderException caught = Assert.Throws<HighlanderException>(void () => throw new HighlanderException { PropertyName = "Name" });

        Assert.Equal("Name", caught.PropertyName);
    }
}
