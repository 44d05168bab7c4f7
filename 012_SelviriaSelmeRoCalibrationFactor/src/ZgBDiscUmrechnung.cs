/*
 * Holds a fixed table that maps a disc type, a fertiliser material and a sample form to a pair of
 * adjustment functions. The disc adjustment lookup searches this table with FirstOrDefault. Each
 * entry adds its match lists to the base pair of functions, and the whole table is rebuilt on
 * every property read.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using System.Collections.Generic;
using System;

namespace Selviria.SelmeRo.CalibrationFactorCalculation
{
    /// <summary>
    /// Each function passes null through unchanged and otherwise subtracts a fixed offset, which
    /// may be zero.
    /// </summary>
    public class DiscAdjustment
    {
        /// <summary>
        /// Across the table, this function subtracts between 0 and 4.
        /// </summary>
        public Func<int?, int?> transformationFuncLong { get; set; }
        /// <summary>
        /// Across the table, this function subtracts between 0 and 2.
        /// </summary>
        public Func<int?, int?> transformationFuncShort { get; set; }
    }

    /// <summary>
    /// An entry applies when discType is equal and both lists contain the requested values; note is
    /// only a label.
    /// </summary>
    public class DiscUmrechnung : DiscAdjustment
    {
        public List<string> materialTypes { get; set; }
        public List<string> sampleTypes { get; set; }
        public string discType { get; set; }
        public string note { get; set; }
    }

    public static class ZgBUltraUmrechnung
    {
        /// <summary>
        /// Because a new list is built on each access, changes a caller makes to the returned list
        /// or its entries are not seen by later reads.
        /// </summary>
        public static List<DiscUmrechnung> discUmrechnungs
        {
            get
            {
                // Both disc types carry the same four groups. Groups 1 and 3 have disjoint
                // material lists and accept every sample form. Harnstoff appears only in the two
                // group 2 entries, one for granuliert and one for geprillt, so at most one entry
                // matches any query and harnstoff in any other form finds nothing. The two disc
                // types differ only in the granuliert short offset and the geprillt long offset.
                // Example: OM 15-24, harnstoff, geprillt with a long value of 10 gives 10 - 4 = 6,
                // and the short value stays 10.
                return new List<DiscUmrechnung>
                {
                    new DiscUmrechnung { note = "OM 15-24 Gruppe1", materialTypes = new List<string>{ "saatgut", "schneckenkorn", "organischer_duenger", "ns-duenger", "chilesalpeter", "unbekannt", "ammoniumnitrat", "ammonsulfatsalpeter", "kalkammonsalpeter", "kalksalpeter", "nk-duenger", "stickstoffmagnesia", "np-duenger", "npk-duenger", "s-duenger", "schwefelsaures_ammoniak", "kalkstickstoff" }, sampleTypes = new List<string>{ "unbekannt", "granuliert", "geprillt", "granuliert_und_geprillt", "pellets", "kristalin", "pulver", "fluessig", "kompaktiert", "granuliert_und_kompaktiert", "linsenfoermig", "kissenfoermig" }, discType = "OM 15-24", transformationFuncShort = (p) => { var x = p; return x; }, transformationFuncLong = (p) => { var x = p; return (x != null) ? x - 1 : x; } },
                    new DiscUmrechnung { note = "OM 24-48 Gruppe1", materialTypes = new List<string>{ "saatgut", "schneckenkorn", "organischer_duenger", "ns-duenger", "chilesalpeter", "unbekannt", "ammoniumnitrat", "ammonsulfatsalpeter", "kalkammonsalpeter", "kalksalpeter", "nk-duenger", "stickstoffmagnesia", "np-duenger", "npk-duenger", "s-duenger", "schwefelsaures_ammoniak", "kalkstickstoff" }, sampleTypes = new List<string>{ "unbekannt", "granuliert", "geprillt", "granuliert_und_geprillt", "pellets", "kristalin", "pulver", "fluessig", "kompaktiert", "granuliert_und_kompaktiert", "linsenfoermig", "kissenfoermig" }, discType = "OM 24-48", transformationFuncShort = (p) => { var x = p; return x; }, transformationFuncLong = (p) => { var x = p; return (x != null) ? x - 1 : x; } },

                    new DiscUmrechnung { note = "OM 15-24 Gruppe3", materialTypes = new List<string>{ "salz", "mgo-duenger", "kaliduenger", "kalk", "metallduenger", "p-duenger", "pk-duenger" }, sampleTypes = new List<string>{ "unbekannt", "granuliert", "geprillt", "granuliert_und_geprillt", "pellets", "kristalin", "pulver", "fluessig", "kompaktiert", "granuliert_und_kompaktiert", "linsenfoermig", "kissenfoermig" }, discType = "OM 15-24", transformationFuncShort = (p) => { var x = p; return (x != null) ? x - 2 : x; } , transformationFuncLong = (p) => { var x = p; return x; } },
                    new DiscUmrechnung { note = "OM 24-48 Gruppe3", materialTypes = new List<string>{ "salz", "mgo-duenger", "kaliduenger", "kalk", "metallduenger", "p-duenger", "pk-duenger" }, sampleTypes = new List<string>{ "unbekannt", "granuliert", "geprillt", "granuliert_und_geprillt", "pellets", "kristalin", "pulver", "fluessig", "kompaktiert", "granuliert_und_kompaktiert", "linsenfoermig", "kissenfoermig" }, discType = "OM 24-48", transformationFuncShort = (p) => { var x = p; return (x != null) ? x - 2 : x; } , transformationFuncLong = (p) => { var x = p; return x; } },

                    new DiscUmrechnung { note = "OM 15-24 Gruppe2 gran", materialTypes = new List<string>{ "harnstoff" }, sampleTypes = new List<string>{ "granuliert" }, discType = "OM 15-24", transformationFuncShort = (p) => { var x = p; return (x != null) ? x - 1 : x; } , transformationFuncLong = (p) => { var x = p; return (x != null) ? x - 3 : x; } },
                    new DiscUmrechnung { note = "OM 24-48 Gruppe2 gran", materialTypes = new List<string>{ "harnstoff" }, sampleTypes = new List<string>{ "granuliert" }, discType = "OM 24-48", transformationFuncShort = (p) => { var x = p; return x;  } , transformationFuncLong = (p) => { var x = p; return (x != null) ? x - 3 : x; } },

                    new DiscUmrechnung { note = "OM 15-24 Gruppe2 pril", materialTypes = new List<string>{ "harnstoff" }, sampleTypes = new List<string>{ "geprillt" }, discType = "OM 15-24", transformationFuncShort = (p) => { var x = p; return x; } , transformationFuncLong = (p) => { var x = p; return (x != null) ? x - 4 : x; } },
                    new DiscUmrechnung { note = "OM 24-48 Gruppe2 pril", materialTypes = new List<string>{ "harnstoff" }, sampleTypes = new List<string>{ "geprillt" }, discType = "OM 24-48", transformationFuncShort = (p) => { var x = p; return x; } , transformationFuncLong = (p) => { var x = p; return (x != null) ? x - 3 : x; } },
                };
            }
        }
    }
}
