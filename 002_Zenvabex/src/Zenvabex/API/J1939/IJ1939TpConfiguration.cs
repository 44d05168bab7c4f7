namespace Zenvabex.API.J1939
{
    /// <summary>
    /// Transport protocol packet counts per clear-to-send; both are a byte, so the usable range is
    /// 1 to 255.
    /// </summary>
    public interface IJ1939TpConfiguration
    {
		/// <summary>
		/// This parameter can be set between 1 and 255, needs to be set as high as possible
		/// </summary>
		byte AcceptedPacketCountPerCts { get; set; }

		/// <summary>
		/// This parameter can be set between 1 and 255, needs to be set as high as possible
		/// </summary>
		byte MaxPacketCountPerCts { get; set; } // could be smaller that ACC!
	}
}
