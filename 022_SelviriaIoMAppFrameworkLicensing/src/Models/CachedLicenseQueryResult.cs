/*
 * Stores a fetched license list with the moment after which it should be revalidated; unlike
 * LicenseQueryResult it keeps no reference to the originating query.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


namespace Selviria.IoM.AppFramework.Licensing.Models
{
  [ExcludeFromCodeCoverage]
  internal sealed class CachedLicenseQueryResult
  {
    public CachedLicenseQueryResult (IReadOnlyList<LicenseInfo> licenses, DateTimeOffset revalidateAfter)
    {
      Licenses = licenses;
      RevalidateAfter = revalidateAfter;
    }

    public IReadOnlyList<LicenseInfo> Licenses
    {
      get;
    }

    public DateTimeOffset RevalidateAfter
    {
      get;
    }
  }
}
