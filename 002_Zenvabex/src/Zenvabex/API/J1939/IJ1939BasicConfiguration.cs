namespace Zenvabex.API.J1939
{
    /// <summary>
    /// J1939 Client specific configuration.
    /// </summary>
    public interface IJ1939BasicConfiguration
    {
        /// <summary>
        /// The PGN filter is activated.
        /// </summary>
        bool IsPgnFilterActivated { get; set; }

        /// <summary>
        /// Register a pgn filter.
        /// </summary>
        void RegisterPgnFilter(ushort pgn);

        /// <summary>
        /// Register a pgn filter, in addition with the muxing position and value.
        /// It is used in combination with RegisterPgnFilter(ushort pgn).
        /// </summary>
        void RegisterPgnFilter(ushort pgn, byte muxPos, byte muxVal);
    }
}
