namespace Zenvabex.Util
{
    /// <summary>
    /// OptionValueType: Defines the type of argument.
    /// </summary>
    public enum OptionValueType
    {
        /// <summary>
        /// No value is required.
        /// </summary>
        None = 0,

        /// <summary>
        /// Allows 0, 1 or more values separated with ',' or ' ' or '|'. Specified by underscore suffix. Example "filter_" when pass "-f 0 1 2". Access with "f"
        /// </summary>
        Optional = 1,

        /// <summary>
        /// Allows exact one value. Specified by '=' or ':' suffix. Example "value=" when passing "-value 0". Access with "value".
        /// </summary>
        Required = 2
    }
}
