/*
 * Gateway path templates and the license data type name; the by-type path holds a {0} format
 * placeholder.
 */
namespace Selviria.IoM.AppFramework.Licensing.Server
{
  internal static class Spec
  {
    internal static class Endpoint
    {
      public const string LICENSES_BY_TYPE = "licences/type/{0}";
      public const string ALL_LICENSES_FOR_MACHINE = "licenses/all/machine";
    }


    internal static class DataType
    {
      public const string LICENSE = "license";
    }
  }
}
