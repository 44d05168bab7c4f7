/*
 * Supplies the fixed list of feedback reasons offered for an Easycheck result, pairing each
 * EasycheckFeedback key with its localized text from AppResources.
 */
using SpreaderToolbox.Enum;
using SpreaderToolbox.Models.Intern.EasyCheckModels;
using SpreaderToolbox.Resx;

namespace SpreaderToolbox.Sources;

public class EasycheckFeedbackSources
{
    /// <summary>
    /// Builds a new five-element array on every read, so callers may change the result freely and
    /// each read picks up the current resource strings; the order is LowRecognition,
    /// HighRecognition, WrongRecognition, BlurryRecognition, CustomRecognition.
    /// </summary>
    public static EasycheckFeedbackReason[] EasycheckFeedbackReasons
    {
        get
        {
            return new EasycheckFeedbackReason[]
            {
                new()
                {
                    Key = EasycheckFeedback.LowRecognition,
                    TranslatedValue = AppResources.EasycheckFeedbackReasonOne
                },
                new()
                {
                    Key = EasycheckFeedback.HighRecognition,
                    TranslatedValue = AppResources.EasycheckFeedbackReasonTwo
                },
                new()
                {
                    Key = EasycheckFeedback.WrongRecognition,
                    TranslatedValue = AppResources.EasycheckFeedbackReasonThree
                },
                new()
                {
                    Key = EasycheckFeedback.BlurryRecognition,
                    TranslatedValue = AppResources.EasycheckFeedbackReasonFour
                },
                new()
                {
                    Key = EasycheckFeedback.CustomRecognition,
                    TranslatedValue = AppResources.EasycheckFeedbackReasonFive
                }
            };
        }
    }
}
