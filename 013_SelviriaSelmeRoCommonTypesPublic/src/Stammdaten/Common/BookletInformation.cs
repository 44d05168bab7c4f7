/*
 * BookletInformation refers to a machine profile and PDF data by DbRef. CompleteBookletInformation
 * hides both with full MachineProfile and PdfData objects.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;

namespace Selviria.SelmeRo.CommonTypes.Public.Stammdaten.Common
{
    public class BookletInformation
    {
        public DbRef machineProfile { get; set; }
        public DbRef pdfData  { get; set; }
        public bool? generateCover { get; set; }
    }

    public class CompleteBookletInformation : BookletInformation
    {
        /// <summary>
        /// Hidden with new, so code holding a BookletInformation reference still reads the DbRef
        /// property, not this one.
        /// </summary>
        public new MachineProfile machineProfile { get; set; }
        public new PdfData pdfData { get; set; }
    }
}
