using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Common.Interfaces;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Common
{
    /// <summary>
    /// Common header for stored documents; implements IDbRef so any header can stand in as a
    /// reference.
    /// </summary>
    public class GlobalHeader1 : IDbRef
    {
        [JsonProperty("author")]
        public string author { get; set; }

        [JsonConverter(typeof(ESDateTimeConverter))]
        [JsonProperty("createdAt")]
        public DateTime? createdAt { get; set; }

        [JsonConverter(typeof(ESDateTimeConverter))]
        [JsonProperty("alteredAt")]
        public DateTime? alteredAt { get; set; }

        /// <summary>
        /// List of notes, could also contain an attached picture
        /// </summary>
        [JsonProperty("notes")]
        public List<Note> notes { get; set; }

        /// <summary>
        /// Represents a number, that indicates the amount of changes made to the document, can be used for sync handling
        /// this property is native to ElasticSearch
        /// <example>
        /// 1
        /// </example>
        /// </summary>
        [JsonProperty("revision")]
        public int? revision { get; set; }

        /// <summary>
        /// collection and collectionId are virtual and get-only, so subclasses must override them
        /// to supply values; here they return null.
        /// </summary>
        public virtual string id { get; set; }

        public virtual string collection { get; }

        /// <summary>
        /// Zero based index number here, 0 indicates first
        /// </summary>
        public virtual int? collectionId { get; }

        /// <summary>
        /// Documents that referred from a confidential collection must be stored as confidential
        /// <example>
        /// true
        /// </example>
        /// </summary>
        [JsonProperty(PropertyName = "confidential")]
        public bool? confidential { get; set; }

        /// <summary>
        /// Implicit conversion; a null header gives a DbRef whose fields are all null instead of
        /// throwing.
        /// </summary>
        public static implicit operator DbRef(GlobalHeader1 globalHeader1)
        {
            return new DbRef
            {
                collection = globalHeader1?.collection,
                collectionId = globalHeader1?.collectionId,
                confidential = globalHeader1?.confidential,
                id = globalHeader1?.id,
                revision = globalHeader1?.revision
            };
        }

        /// <summary>
        /// Same mapping as the implicit operator, but it needs a non-null instance.
        /// </summary>
        public DbRef ToDbRef()
        {
            return new DbRef
            {
                collection = collection,
                collectionId = collectionId,
                confidential = confidential,
                id = id,
                revision = revision
            };
        }
    }
}
