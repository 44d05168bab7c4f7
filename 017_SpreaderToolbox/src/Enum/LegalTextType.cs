/*
 * Kinds of legal text; NONE is value 0 and so the enum's default.
 */
namespace SpreaderToolbox.Enum
{
    public enum LegalTextType
    {
        NONE,
        IMPRESS,
        TERMS,
        PRIVACY,
        LICENSES
    }
}
