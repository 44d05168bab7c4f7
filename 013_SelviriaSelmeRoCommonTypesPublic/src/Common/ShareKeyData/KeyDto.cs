using System;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Common.ShareKeyData
{
    /// <summary>
    /// Data used to create a share key; all fields are optional references.
    /// </summary>
    public class KeyDto
    {
        /// <summary>
        /// RSA public key in PEM format
        /// </summary>
        /// <example>
        /// "rsaPublicKeyAsPem"
        /// </example>
        public string publicKey { get; set; }

        /// <summary>
        /// The userId who's item must be changed after activation
        /// </summary>
        /// <example>
        /// "some user name"
        /// </example>
        public string userName { get; set; }

        /// <summary>
        /// Optional due timestamp
        /// </summary>
        /// <example>
        /// "2022-06-24T13:35:39.249Z"
        /// </example>
        public DateTime? dueTimestamp { get; set; }

        /// <summary>
        /// Selected country set for this person
        /// </summary>
        /// <example>
        /// ["1tg3s", "23th5"]
        /// </example>
        public List<string> countryRelationIds { get; set; }
    }
}
