namespace SpreaderToolbox.Models.Types
{
    ///  <summary>
    ///      UI elements types enumeration.
    ///  </summary>
    public enum UiElementType
    {
        /// <summary>
        /// Explicit values keep the numbers stable when members are reordered or inserted.
        /// </summary>
        DESCRIPTION = 0,

        TEXT = 1,

        PRIMARY_BUTTON = 2,

        SECONDARY_BUTTON = 3,

        IMAGE = 4,

        LOADING_INDICATOR = 5
    }
}
