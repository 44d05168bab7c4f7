/*
 * Extends the id-and-revision reference with a collection name, a collection id and a
 * confidentiality flag.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Common.Interfaces
{
    public interface IDbRef : IDbRefLite
    {
        string collection { get; }
        int? collectionId { get; }
        bool? confidential { get; }
    }
}
