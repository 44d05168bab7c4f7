using Selviria.SelmeRo.CommonTypes.Public.Common.Interfaces;

namespace Selviria.SelmeRo.CommonTypes.Public.Common
{
    /// <summary>
    /// Full reference to a stored document, adding the collection name, index and confidential flag
    /// to id and revision.
    /// </summary>
    public class DbRef : DbRefLite, IDbRefLite, IDbRef 
    {
        /// <summary>
        /// Table name of the database document
        /// <example>
        /// somecollection
        /// </example>
        /// </summary>
        public string collection { get; set; }

        /// <summary>
        /// Indentifier number for the database document
        /// <example>
        /// "432"
        /// </example>
        /// </summary>
        public int? collectionId { get; set; }

        /// <summary>
        /// Documents that referred from a confidential collection must be stored as confidential
        /// <example>
        /// true
        /// </example>
        /// </summary>
        public bool? confidential { get; set; }
    }
}
