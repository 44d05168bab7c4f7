/*
 * Holds licensing settings as an observable object: endpoints are fixed at construction, while the
 * caching switch, lifetime and folder are settable and notify through SetProperty. Defaults are
 * caching on, a 24 hour lifetime, and a licensing subfolder of a system folder.
 */
using Selviria.IoM.AppFramework.Core.Configuration;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.IO;


namespace Selviria.IoM.AppFramework.Licensing.Configuration
{
  public sealed class LicensingConfigurationSection : ObservableObject,
    ILicensingConfigurationSection
  {

    public LicensingConfigurationSection (ILicensingEndpointConfiguration configuration)
    {
      EndpointConfiguration = configuration;
    }


    public ILicensingEndpointConfiguration EndpointConfiguration
    {
      get;
    }


    public bool CacheLocally
    {
      get => cacheLocally;
      set => SetProperty (ref cacheLocally, value);
    }


    public TimeSpan CacheDuration
    {
      get => cacheDuration;
      set
      {
        // Rejects zero and negative spans before storing, so TimeSpan.Zero throws while one second
        // is accepted.
        if (value.TotalMilliseconds <= 0)
        {
          throw new ArgumentOutOfRangeException (nameof (value), value, $"{nameof (CacheDuration)} has to be a non-zero, positive timespan value");
        }
        SetProperty (ref cacheDuration, value);
      }
    }


    public string CacheStorageLocation
    {
      // Fills a null field with the default path and keeps it, without a change notification;
      // assigning null makes the next read recompute it.
      get => cacheStorageLocation ?? (cacheStorageLocation = DefaultCacheStorageLocation ());
      set => SetProperty (ref cacheStorageLocation, value);
    }


    private static string DefaultCacheStorageLocation ()
    {
      var location = Environment.GetFolderPath (Environment.SpecialFolder.InternetCache);
      // An empty internet cache path falls back to local application data.
      if (string.IsNullOrEmpty (location))
      {
        location = Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData);
      }
      return Path.Combine (location, DEFAULT_CACHE_DIRECTORY);
    }


    private static readonly TimeSpan CACHE_DURATION = TimeSpan.FromHours (24);
    private const string DEFAULT_CACHE_DIRECTORY = "licensing";

    private string cacheStorageLocation = null!;
    private bool cacheLocally = true;
    private TimeSpan cacheDuration = CACHE_DURATION;
  }
}
