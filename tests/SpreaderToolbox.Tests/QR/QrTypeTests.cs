using SpreaderToolbox.QR.Extensions;

namespace SpreaderToolbox.QR.Tests;

public class QrTypeTests
{
    /// <summary>
    /// Both type= values give duengerempfehlung; text naming neither form gives undefiniert.
    /// </summary>
    [Theory]
    [InlineData("K7F3Q9X2M4P8R6T1W5Z0&type=datasheet", "duengerempfehlung")]
    [InlineData("K7F3Q9X2M4P8R6T1W5Z0&type=ServiceSheet", "duengerempfehlung")]
    [InlineData("machinetype=AXIS&datasheet", "konfiguration")]
    [InlineData("hello", "undefiniert")]
    public void AScannedTextIsTypedByWhatItNames(string text, string type)
    {
        Assert.Equal(type, text.CheckStringForQrType());
    }
}
