using Selviria.SelmeRo.CommonTypes.Public.Common.Interfaces;

namespace Selviria.SelmeRo.CommonTypes.Public.Common
{
    /// <summary>
    /// Minimal reference that holds only the document id and revision.
    /// </summary>
    public class DbRefLite : IDbRefLite
    {
        /// <summary>
        /// Unique identifier for the database document
        /// <example>
        /// 5d0b630c77bbc403276aef98
        /// </example>
        /// </summary>
        public string id
        {
            get;
            set; 
        }

        /// <summary>
        /// Represent a version number for the document
        /// <example>
        /// 1
        /// </example>
        /// </summary>
        public int? revision { get; set; }
    }
}
