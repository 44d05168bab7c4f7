using System;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Common
{
    /// <summary>
    /// User note on a document, with optional translation fields and an attachment.
    /// </summary>
    public class Note
    {
        /// <summary>
        /// Contains the author who wrote the note.
        /// <example>
        /// John Doe
        /// </example>
        /// </summary>
        [JsonProperty("author")]
        public string author { get; set; }

        /// <summary>
        /// Contains the comment, could be empty <para/>
        /// The markup language to format the comment is: <see cref="Markdown">
        /// <example>
        /// Some comment here
        /// </example>
        /// </summary>
        [JsonProperty("comment")]
        public string comment { get; set; }

        /// <summary>
        /// The source language for translation
        /// </summary>
        public string sourceLanguage { get; set; }

        /// <summary>
        /// The destination language for translation
        /// </summary>
        public string destinationLanguage { get; set; }

        /// <summary>
        /// In case something went wrong while translation gets stored in here
        /// </summary>
        public string translatedComment { get; set; }
        

        /// <summary>
        /// Date and time of note creation, in Iso8601 format.
        /// <example>
        /// 2019-02-02T00:00:00.000Z
        /// </example>
        /// </summary>
        [JsonConverter(typeof(ESDateTimeConverter))]
        [JsonProperty("date")]
        public DateTime? date { get; set; }

        /// <summary>
        /// Title of the note
        /// <example>
        /// Some title here
        /// </example>
        /// </summary>
        [JsonProperty("title")]
        public string title { get; set; }

        /// <summary>
        /// When photo is attached contains the fileStore identfier <see cref="Filestore.SqlStore.filestore2.IImageMeta" />
        /// </summary>
        public string fileStoreId { get; set; }

        /// <summary>
        /// Reference to an attached document, or null when there is none.
        /// </summary>
        public DbRef attachment { get; set; }
    }
}
