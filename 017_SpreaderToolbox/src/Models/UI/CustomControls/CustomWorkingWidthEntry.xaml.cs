/*
 * A numeric entry that rounds positive input down to the nearest half. For example, "7.3" becomes
 * "7" and "7.8" becomes "7.5". The decimal separator is first normalised to the current culture's
 * separator.
 */
namespace SpreaderToolbox.Models.UI.CustomControls;

using System;
using System.Globalization;
using Xamarin.Forms;

public class CustomWorkingWidthEntry : CustomNumericEntry
{
    protected override void OnTextChanged(string oldValue, string newValue)
    {
        if (newValue?.EndsWith(",") == true || newValue?.EndsWith(".") == true)
        {
            return;
        }

        // TryParse fails for null or non-numeric text, and the text is then left as typed.
        if (decimal.TryParse(this.CheckDecimalInput(newValue), out var result))  
        {
            var intResult = (int)result;
            // The remainder keeps the sign, so for -7.3 it is -0.3, the check below fails, and
            // negative values are never rounded.
            var decimalResult = result % 1.0M;

            if (decimalResult > 0)
            {
                if (decimalResult < 0.5M)
                {
                    this.Text = intResult.ToString();
                }
                else
                {
                    // Example: 7.8 gives intResult 7, so the text becomes 7.5, formatted with
                    // CurrentUICulture. Setting Text runs this method again, and that second pass
                    // makes no further change.
                    this.Text = (intResult + 0.5).ToString(CultureInfo.CurrentUICulture);
                }
            }
        }

        base.OnTextChanged(oldValue, newValue);
    }

    /// <summary>
    /// Check decimal input. Convert return double value conform to the current culture info.
    /// </summary>
    /// <param name="number">Number.</param>
    /// <returns>The checked decimal number.</returns>
    public string CheckDecimalInput(string number)
    {
        var numberToChange = ",";
        // Swaps whichever of "," or "." is not the culture's separator into it; with a ","
        // culture, "2.5" becomes "2,5". A null input returns null.
        var currentCulture = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

        if (currentCulture == ",")
        {
            numberToChange = ".";
        }

        return number?.Replace(numberToChange, currentCulture);
    }
}
