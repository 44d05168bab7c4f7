/*
 * A PDF document record built on GeneralHeader with title, part number, country relation name,
 * language, machine type and PdfProperty references. Its public publish time goes through
 * ESDateTimeConverter, and it reports "pdfData" with pdfDataId as id.
 */
using System;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten
{
    public class PdfData : GeneralHeader
    {
        public int? pdfDataId { get; set; }
        public string title { get; set; }
        public string partNumber { get; set; }
        public string countryRelationName { get; set; }
        public string language { get; set; }
        public string machineType { get; set; }
        /// <summary>
        /// Qualified with Common so it resolves to the Stammdaten.Common PdfProperty type.
        /// </summary>
        public Common.PdfProperty pdfProperties { get; set; }


        [JsonConverter(typeof(ESDateTimeConverter))]
        public DateTime? publishedPublic { get; set; }
       
        public override string collection => "pdfData";
        public override int? collectionId => pdfDataId;
    }
}
