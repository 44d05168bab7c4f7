using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Selviria.IoM.AppFramework.Core.Supervision {
    /// <summary>
    /// By default a message later than 100 ms is logged, and one later than 500 ms reported as an error.
    /// </summary>
    internal sealed class SupervisorConfigurationSection : ISupervisorConfigurationSection {
        private TimeSpan slowMessageInformationDelay = TimeSpan.FromMilliseconds(100);
        private TimeSpan slowMessageWarningDelay = TimeSpan.FromMilliseconds(500);

        public event PropertyChangedEventHandler? PropertyChanged;

        public TimeSpan SlowMessageInformationDelay {
            get => slowMessageInformationDelay;
            set => Set(ref slowMessageInformationDelay, value);
        }

        public TimeSpan SlowMessageWarningDelay {
            get => slowMessageWarningDelay;
            set => Set(ref slowMessageWarningDelay, value);
        }

        /// <summary>
        /// Writing back the same value raises no event.
        /// </summary>
        private void Set(ref TimeSpan field, TimeSpan value, [CallerMemberName] string? name = null) {
            if (field == value) return;
            field = value;
            // CallerMemberName supplies the name of the property whose setter called Set.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
