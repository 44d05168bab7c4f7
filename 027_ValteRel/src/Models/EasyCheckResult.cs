/*
 * Outcome of one run: Coverage when IsValid is set, otherwise ErrorMessage.
 */
namespace ValteRel.Models {
    public class EasyCheckResult {
        public double Coverage { get; set; }

        public bool IsValid { get; set; }

        public string ErrorMessage { get; set; }
    }
}
