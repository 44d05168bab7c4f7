/*
 * Pairs a license query with the licenses found for it and the time after which that answer should
 * be revalidated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


namespace Selviria.IoM.AppFramework.Licensing.Models
{
  [ExcludeFromCodeCoverage]
  internal sealed class LicenseQueryResult
  {
    public LicenseQueryResult (ILicenseQuery query, IReadOnlyList<LicenseInfo> licenses, DateTimeOffset revalidateAfter)
    {
      Query = query;
      Licenses = licenses;
      RevalidateAfter = revalidateAfter;
    }

    public ILicenseQuery Query
    {
      get;
    }

    public IReadOnlyList<LicenseInfo> Licenses
    {
      get;
    }

    public DateTimeOffset RevalidateAfter
    {
      get;
    }

    /// <summary>
    /// DateTimeOffset.MinValue precedes every real time, so this empty answer already counts as due
    /// for revalidation.
    /// </summary>
    public static LicenseQueryResult EmptyRevalidateImmediately (ILicenseQuery query) =>
      new LicenseQueryResult (query, Array.Empty<LicenseInfo> (), DateTimeOffset.MinValue);
  }
}
