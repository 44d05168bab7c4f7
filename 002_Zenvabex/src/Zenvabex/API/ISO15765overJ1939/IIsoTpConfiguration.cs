using System;

namespace Zenvabex.API.ISO15765overJ1939
{
    /// <summary>
    /// ISO-TP transport settings for flow control and frame timing.
    /// </summary>
    public interface IIsoTpConfiguration
    {
        /// <summary>
        /// The block size sent in the flow control frame.
        /// </summary>
        byte FcBlockSize { get; set; }

        /// <summary>
        /// Allows to add a additional time between the frames in ms.
        /// </summary>
        byte STmin { get; set; }

        /// <summary>
        /// Allows to add the inter frame delay according to DIN ISO 15765-2.
        /// </summary>
        bool IgnoreSTmin { get; set; }

        /// <summary>
        /// Protocol final data priority (default 6).
        /// </summary>
        byte Prio { get; set; }

		/// <summary>
		/// Timeout for frame receive. (Default 100ms, DIN ISO 15765-2)
		/// </summary>
		TimeSpan InterFrameTimeout { get; set; }

	}
}
