/*
 * One test kit reading with distance and value, grid row and column, ids of its original and
 * processed data and an algorithm version; every field is nullable.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies
{
    public class MobileTestKitValues
    {
        public double? distance { get; set; }
        public double? value { get; set; }
        public string guidOriginal { get; set; }
        public string guidPorcessed { get; set; }
        public string algorithmVersion { get; set; }  
        public int? row { get; set; }
        public int? col { get; set; }
    }
}
