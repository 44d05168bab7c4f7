/*
 * Creates the remote license source and the caching local source.
 */
namespace Selviria.IoM.AppFramework.Licensing.Sources
{
  internal interface ILicenseSourceFactory
  {
    ILicenseSource CreateRemoteSource ();


    ICachingLicenseSource CreateLocalSource ();
  }
}
