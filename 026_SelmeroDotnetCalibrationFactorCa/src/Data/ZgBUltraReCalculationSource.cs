/*
 * Holds a fixed table of adjustment rules, each tying a disc type ("OM 15-24" or "OM 24-48") to a
 * set of material names and sample forms. Each rule carries two delegates, one for the short
 * setting and one for the long setting, and each either returns its input unchanged or subtracts a
 * small constant from it. The table has eight rules: four cover group 1 and group 3 materials
 * across every listed sample form, and four cover "harnstoff" in only its granulated or prilled
 * form. Nothing here picks a rule or applies a delegate; that is left to whatever reads the list.
 */
using Selmero.Dotnet.CalibrationFactorCalculation.Models;
using System.Collections.Generic;

namespace Selmero.Dotnet.CalibrationFactorCalculation.Data
{
    /// <summary>
    /// Only static data and no instance state, so callers use the type name and never construct it.
    /// </summary>
    public class ZgBUltraReCalculationSource
    {
        /// <summary>
        /// Because the property body builds the list inside the getter, every read returns a fresh
        /// list of new rule objects, so a caller that edits or reorders its copy does not affect
        /// later reads. For any one disc type, the group 1 and group 3 material lists share no
        /// names and "harnstoff" is in neither, so disc type, material and sample form match at
        /// most one rule. "harnstoff" in any form other than "granuliert" or "geprillt" matches
        /// none.
        /// </summary>
        public static List<DiscReCalculation> DiscReCalculations => 
        new List<DiscReCalculation>
            {
                new DiscReCalculation
            {
                // The Note is only a label, and the rules themselves match on DiscType,
                // MaterialTypes and SampleTypes. Group 1 leaves the short value as it is and takes
                // one off the long value, so 10 becomes 9. Group 3 does the reverse with two,
                // turning a short 10 into 8. The prilled "harnstoff" rules differ by disc on the
                // long value, so 10 becomes 6 on "OM 15-24" and 7 on "OM 24-48".
                Note = "OM 15-24 Gruppe1",
                MaterialTypes = new List<string>() { "saatgut", "schneckenkorn", "organischer_duenger", "ns-duenger", "chilesalpeter", "unbekannt", "ammoniumnitrat", "ammonsulfatsalpeter", "kalkammonsalpeter", "kalksalpeter", "nk-duenger", "stickstoffmagnesia", "np-duenger", "npk-duenger", "s-duenger", "schwefelsaures_ammoniak", "kalkstickstoff"},
                SampleTypes= new List<string>()
                {
                    "unbekannt", "granuliert", "geprillt", "granuliert_und_geprillt", "pellets", "kristalin" , "pulver", "fluessig",
    "kompaktiert", "granuliert_und_kompaktiert", "linsenfoermig", "kissenfoermig"
                },
                DiscType = "OM 15-24",
                TransformationFuncShort = p => p,
                TransformationFuncLong = p => p - 1
            },

            new DiscReCalculation
            {
                Note = "OM 24-48 Gruppe1",
                MaterialTypes = new List<string>() { "saatgut", "schneckenkorn", "organischer_duenger", "ns-duenger", "chilesalpeter", "unbekannt", "ammoniumnitrat", "ammonsulfatsalpeter", "kalkammonsalpeter", "kalksalpeter", "nk-duenger", "stickstoffmagnesia", "np-duenger", "npk-duenger", "s-duenger", "schwefelsaures_ammoniak", "kalkstickstoff"},
                SampleTypes= new List<string>()
                {
                    "unbekannt", "granuliert", "geprillt", "granuliert_und_geprillt", "pellets", "kristalin" , "pulver", "fluessig",
    "kompaktiert", "granuliert_und_kompaktiert", "linsenfoermig", "kissenfoermig"
                },
                DiscType = "OM 24-48",
                TransformationFuncShort = p => p,
                TransformationFuncLong = p => p - 1
            },

                        new DiscReCalculation
            {
                Note = "OM 15-24 Gruppe3",
                MaterialTypes = new List<string>() { "salz", "mgo-duenger", "kaliduenger", "kalk", "metallduenger", "p-duenger", "pk-duenger"},
                SampleTypes= new List<string>()
                {
                    "unbekannt", "granuliert", "geprillt", "granuliert_und_geprillt", "pellets", "kristalin" , "pulver", "fluessig",
    "kompaktiert", "granuliert_und_kompaktiert", "linsenfoermig", "kissenfoermig"
                },
                DiscType = "OM 15-24",
                TransformationFuncShort = p => p - 2,
                TransformationFuncLong = p => p
            },

            new DiscReCalculation
            {
                Note = "OM 24-48 Gruppe3",
                MaterialTypes = new List<string>() { "salz", "mgo-duenger", "kaliduenger", "kalk", "metallduenger", "p-duenger", "pk-duenger"},
                SampleTypes= new List<string>()
                {
                    "unbekannt", "granuliert", "geprillt", "granuliert_und_geprillt", "pellets", "kristalin" , "pulver", "fluessig",
    "kompaktiert", "granuliert_und_kompaktiert", "linsenfoermig", "kissenfoermig"
                },
                DiscType = "OM 24-48",
                TransformationFuncShort = p => p - 2,
                TransformationFuncLong = p => p
            },

            new DiscReCalculation
            {
                Note = "OM 15-24 Gruppe2 gran",
                MaterialTypes = new List<string>() { "harnstoff"},
                SampleTypes= new List<string>()
                {
                    "granuliert",
                },
                DiscType = "OM 15-24",
                TransformationFuncShort = p => p - 1,
                TransformationFuncLong = p => p - 3
            },

            new DiscReCalculation
            {
                Note = "OM 24-48 Gruppe2 gran",
                MaterialTypes = new List<string>() { "harnstoff"},
                SampleTypes= new List<string>()
                {
                    "granuliert",
                },
                DiscType = "OM 24-48",
                TransformationFuncShort = p => p,
                TransformationFuncLong = p => p - 3
            },

             new DiscReCalculation
            {
                Note = "OM 15-24 Gruppe2 pril",
                MaterialTypes = new List<string>() { "harnstoff"},
                SampleTypes= new List<string>()
                {
                    "geprillt",
                },
                DiscType = "OM 15-24",
                TransformationFuncShort = p => p,
                TransformationFuncLong = p => p - 4
            },

            new DiscReCalculation
            {
                Note = "OM 24-48 Gruppe2 pril",
                MaterialTypes = new List<string>() { "harnstoff"},
                SampleTypes= new List<string>()
                {
                    "geprillt",
                },
                DiscType = "OM 24-48",
                TransformationFuncShort = p => p,
                TransformationFuncLong = p => p - 3
            }
            };
    }
}
