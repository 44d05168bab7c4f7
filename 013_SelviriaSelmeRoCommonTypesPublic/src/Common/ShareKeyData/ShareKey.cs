using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Headers;

namespace Selviria.SelmeRo.CommonTypes.Public.Common.ShareKeyData
{
    public class ShareKey
    {
        /// <summary>
        /// @generated
        /// Optional due timestamp
        /// </summary>
        /// <example>
        /// 2022-06-24T13:35:39.249Z
        /// </example>
        public DateTime? dueTimestamp { get; set; }
        
        public DateTime createdAt { get; set; }
        /// <summary>
        /// @generated
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// @generated
        /// Selected country set for this person
        /// </summary>
        /// <example>
        /// ["1tg3s", "23th5"]
        /// </example>
        public List<string> countryRelationIds { get; set; }

        /// <summary>
        /// @generated
        /// </summary>
        public int? revision { get; set; }

        /// <summary>
        /// @generated
        /// The user id who can activate (import) this key
        /// </summary>
        /// <example>
        /// 1253
        /// </example>
        public string userId { get; set; }

        /// <summary>
        /// @generated
        /// The userName who has created this key
        /// </summary>
        /// <example>
        /// some.user
        /// </example>
        public string userName { get; set; }

        /// <summary>
        /// @generated
        /// The type of the key
        /// </summary>
        /// <example>
        /// materialtest
        /// </example>
        public string keyType { get; set; }

    }
}
