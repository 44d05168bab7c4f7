using System;
using SpreaderToolbox.Models.Intern.ArgusXt;

namespace SpreaderToolbox.Models.EventArguments
{
    /// <summary>
    /// The four tray values of a tray test (EasyCheck or manual) and the setting change it led to.
    /// </summary>
    public class MobileTestEventArgs : EventArgs
    {
        public QualitySource source { get; set; }

        public double value0 { get; set; }

        public double value1 { get; set; }

        public double value2 { get; set; }

        public double value3 { get; set; }

        /// <summary>
        /// True when the values were saved in the diary.
        /// </summary>
        public bool persisted { get; set; }

        public double resultingDiscSpeedChange { get; set; }

        public int resultingThrowingDirectionChange { get; set; }
    }
}
