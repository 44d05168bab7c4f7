/*
 * Groups four DbRef references named title, intro, total and end, used as PdfData.pdfProperties.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;

namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten.Common
{
    public class PdfProperty
    {
        public DbRef title { get; set; }
        public DbRef intro { get; set; }
        public DbRef total { get; set; }
        public DbRef end { get; set; }
    }
}
