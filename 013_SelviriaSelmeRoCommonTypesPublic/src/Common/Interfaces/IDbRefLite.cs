/*
 * Minimal read-only document reference made of an id and an optional revision number.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Common.Interfaces
{
    public interface IDbRefLite
    {
        string id { get; }
        int? revision { get; }
    }
}
