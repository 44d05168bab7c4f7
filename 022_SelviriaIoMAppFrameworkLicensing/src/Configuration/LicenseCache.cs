/*
 * Publishes the fully qualified name of the LicenseCache type as a read-only shared string.
 */
using Selviria.IoM.AppFramework.BlobStorage;
using Selviria.IoM.AppFramework.BlobStorage.FileSystem;
using Selviria.IoM.AppFramework.Core.Json;


namespace Selviria.IoM.AppFramework.Licensing.Configuration
{
  public static class LicenseCache
  {
    public static readonly string JSON_NAME = typeof (LicenseCache).FullName;
  }
}
