/*
 * Declares the observable licensing configuration section: fixed gateway endpoints plus an
 * adjustable local caching switch, cache lifetime and cache folder.
 */
using Selviria.IoM.AppFramework.Core.Configuration;
using System;
using System.ComponentModel;


namespace Selviria.IoM.AppFramework.Licensing.Configuration
{
  public interface ILicensingConfigurationSection
    : IConfigurationSection, INotifyPropertyChanged
  {
    ILicensingEndpointConfiguration EndpointConfiguration { get; }


    bool CacheLocally { get; set; }


    TimeSpan CacheDuration { get; set; }


    string CacheStorageLocation { get; set; }
  }
}
