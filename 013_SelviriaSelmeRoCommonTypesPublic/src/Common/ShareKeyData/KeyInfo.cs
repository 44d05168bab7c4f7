using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Selviria.SelmeRo.CommonTypes.Public.Common.ShareKeyData
{
    /// <summary>
    /// Representing additional key information once the key given
    /// </summary>
    public class KeyInfo
    {
        /// <summary>
        /// Key material and share state for one shared document; privateKey is stored next to
        /// publicKey.
        /// </summary>
        public string id { get; set; }
        public string privateKey { get; set; }
        public string publicKey { get; set; }
        /// <summary>
        /// Represents the id of the collection, normal human readable
        /// base64url encoded, this is used to explicitly fetch the document and confirm
        /// it without providing rsa user data, because it's guessable, it can not be used to
        /// activate a document, just to get additional information from a document and to trigger
        /// the RSA state
        /// </summary>
        public string urlKey { get; set; }
        
        /// <summary>
        /// Represented unique Id of a shared document that
        /// will be created after the activation
        /// </summary>
        public DbRef sharedData { get; set; }
        /// <summary>
        /// Marker for soft delete process, which means that database document was removed,
        /// but we have kept a version of it.
        /// </summary>
        public DateTime? deletedAt { get; set; }
        
    }
}
