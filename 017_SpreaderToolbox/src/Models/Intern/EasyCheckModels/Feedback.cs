using System;
using SpreaderToolbox.Enum;

namespace SpreaderToolbox.Models.Intern.EasyCheckModels
{
    /// <summary>
    /// The user's feedback on an EasyCheck evaluation, sent to the backend
    /// (POST toolbox/api/easycheck/feedback).
    /// </summary>
    public class Feedback
    {
        public DateTime CreatedAt { get; set; }

        public string OriginalImageId { get; set; }

        public string ProcessedImageId { get; set; }

        /// <summary>
        /// The coverage the evaluation predicted.
        /// </summary>
        public double? Prediction { get; set; }

        public string Reason { get; set; }

        public string DeviceType { get; set; }

        public int OsVersion { get; set; }
    }

    /// <summary>
    /// A feedback reason offered to the user, with its label.
    /// </summary>
    public class EasycheckFeedbackReason
    {
        public EasycheckFeedback Key { get; set; }

        public string TranslatedValue { get; set; }
    }
}
