/*
 * Carries a single machine working mode, as produced by evaluation or by reset.
 */
using System;

namespace SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models
{
    public class MachineModeEventArgs : EventArgs
    {
        public MachineWorkingMode Mode { get; }

        public MachineModeEventArgs(MachineWorkingMode mode)
        {
            Mode = mode;
        }
    }
}
