/*
 * Declares a configuration section that holds two delays for slow messages, one for information
 * and one for warning, and raises property-change notifications.
 */
using Selviria.IoM.AppFramework.Core.Configuration;
using System.ComponentModel;
using System;

namespace Selviria.IoM.AppFramework.Core.Supervision {
    public interface ISupervisorConfigurationSection : IConfigurationSection, INotifyPropertyChanged {
        TimeSpan SlowMessageInformationDelay { get; set; }
        TimeSpan SlowMessageWarningDelay { get; set; }
    }
}
