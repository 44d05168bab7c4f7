using System;
using System.Collections.Generic;

namespace Zenvabex.API.Uds.DID
{
    /// <summary>
    /// An ECU's software module with all included version information.
    /// </summary>
    public class SoftwareModule
    {
        /// <summary>
        /// The memory part id that references the corresponding block in the ECU.
        /// </summary>
        public UInt16 MemoryPartId { get; set; }
        /// <summary>
        /// The part number of the ECU's software module.
        /// </summary>
        public String SwVersion { get; set; }
        /// <summary>
        /// The version of the program part inside the ECU's software module.
        /// </summary>
        public String SwVersionBuild { get; set; }
        /// <summary>
        /// A date build information of the ECU's software module.
        /// </summary>
        public List<byte> Date { get; private set; }
        /// <summary>
        /// A time build information of the ECU's software module.
        /// </summary>
        public List<byte> Time { get; private set; }

        /// <summary>
        /// Strings start empty and the byte lists start empty, so the object is never null-filled,
        /// but ToString still needs data.
        /// </summary>
        public SoftwareModule()
        {
            MemoryPartId = 0;
            SwVersion = String.Empty;
            SwVersionBuild = String.Empty;
            Date = new List<byte>();
            Time = new List<byte>();
        }

        /// <summary>
        /// ToString indexes Date[0..2] and Time[0..1] directly, so Date must hold at least three
        /// bytes and Time at least two or it throws. Bytes print as two hex digits, so 0x24 prints
        /// as "24".
        /// </summary>
        public override string ToString()
        {
            return String.Format("MemoryPartId: {0}, SwVersion: {1}, SwVersionBuild {2}, Date: {3}/{4}/{5}, Time: {6}:{7}",
                MemoryPartId, SwVersion, SwVersionBuild, Date[0].ToString("X2"), Date[1].ToString("X2"), Date[2].ToString("X2"),
                Time[0].ToString("X2"), Time[1].ToString("X2"));
        }
    }
}
