/*
 * Holds display data for one entry in a list of earlier settings: name, origin, optional date,
 * image and index. It also carries TrichterText, RotationSpeed, and the values Schaufel, Pe and
 * Argus, each paired with a bool flag.
 */
using System;
using Xamarin.Forms;
namespace SpreaderToolbox.Models.UI
{
    public class SettingHistoElement
    {
        public string SettingName { get; set; }
        public string Origin { get; set; }
        public DateTime? Date { get; set; }
        public ImageSource ImageSource { get; set; }
        public int Index { get; set; }

        public string TrichterText { get; set; }
        public int RotationSpeed { get; set; }
        public bool IsSchaufel { get; set; }
        public string Schaufel { get; set; }
        public bool IsPe { get; set; }
        public int Pe { get; set; }
        public bool IsArgus { get; set; }
        public double Argus { get; set; }


    }
}
