using System.ComponentModel;
using Selviria.IoM.AppFramework.Core.Configuration;

namespace Selviria.IoM.AppFramework.Authentication.Configuration
{
    /// <summary>
    /// A configuration section whose changes can be followed through PropertyChanged.
    /// </summary>
    public interface IAuthenticationConfigurationSection : IConfigurationSection, INotifyPropertyChanged
    {
        IAuthenticationConfiguration Configuration { get; }
    }
}
