/*
 * Recognition feedback categories, with implicit values 0 to 4 in declaration order.
 */
namespace SpreaderToolbox.Enum
{
    public enum EasycheckFeedback
    {
        LowRecognition,
        HighRecognition,
        WrongRecognition,
        BlurryRecognition,
        CustomRecognition
    }
}
