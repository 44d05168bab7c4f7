using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Models.Intern.EasyCheckModels;

namespace SpreaderToolbox.Models.Calculations
{
    /// <summary>
    /// The outcome of a tray test, the input of the spreader adjustments (ZaTsAdjustment,
    /// ZavZamAdjustment): the value of each of the four tray rows, and the setting the test was
    /// spread with (drop point, angle, disc speed, vane positions and the adjustments).
    /// The row values are the tray readings; for an EasyCheck they are the per-row medians of the
    /// coverages, already brought to the tray scale by the caller.
    /// </summary>
    public class FinalResult
    {
        public FinalResult(Dictionary<MattPosition, double?> coverages, double reihe0, double reihe1, double reihe2, double reihe3,
            int? pe, int? argusAngle, int? rotSpeed, int? schaufelKurz, int? schaufelLang, Diary diary,
            double? throwingAngleAdjustment, double? discSpeedAdjustment)
        {
            Coverages = coverages;
            MittelWertReihe0 = reihe0;
            MittelWertReihe1 = reihe1;
            MittelWertReihe2 = reihe2;
            MittelWertReihe3 = reihe3;
            Pe = pe;
            ArgusAngle = argusAngle;
            RotSpeed = rotSpeed;
            SchaufelKurz = schaufelKurz;
            SchaufelLang = schaufelLang;
            Diary = diary;
            ThrowingAngleAdjustment = throwingAngleAdjustment;
            DiscSpeedAdjustment = discSpeedAdjustment;
        }

        public Dictionary<MattPosition, double?> Coverages { get; }
        public Diary Diary { get; }
        /// <summary>The diary's working width; the trays lie at sixths of it from the centre.</summary>
        public double WorkingWidth => Diary?.initialSpreadSetting?.workingWidth ?? 0;
        public double MittelWertReihe0 { get; }
        public double MittelWertReihe1 { get; }
        public double MittelWertReihe2 { get; }
        public double MittelWertReihe3 { get; }
        public int? Pe { get; }
        public int? ArgusAngle { get; }
        public int? RotSpeed { get; }
        public double? SchaufelKurz { get; }
        public double? SchaufelLang { get; }
        public double? ThrowingAngleAdjustment { get; }
        public double? DiscSpeedAdjustment { get; }
    }
}
