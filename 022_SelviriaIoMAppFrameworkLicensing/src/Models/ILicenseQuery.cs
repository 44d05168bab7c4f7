namespace Selviria.IoM.AppFramework.Licensing.Models
{
  /// <summary>
  /// A question put to a licence source; the sources and the cache key switch on its type.
  /// </summary>
  internal interface ILicenseQuery
  {
  }
}
