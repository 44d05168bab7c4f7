using System;
using System.Collections.Generic;

namespace Zenvabex.API.Uds.DID
{
    /// <summary>
    /// Active Program Part ID
    /// </summary>
    public class DidF1B0 : IDiagnosticIdentifier
    {
        /// <summary>
        /// The bootloader program part id.
        /// </summary>
        public const byte BOOTLOADER_ID = 0;
        /// <summary>
        /// The application program part id.
        /// </summary>
        public const byte APPLICATION_ID = 1;
        /// <summary>
        /// The flash bootloader update application program part id.
        /// </summary>
        public const byte FLASH_BOOTLOADER_UPDATE_APPLICATION_ID = 2;
        /// <summary>
        /// The test loader program part id.
        /// </summary>
        public const byte TEST_LOADER_ID = 3;
        /// <summary>
        /// The init sequence program part id.
        /// </summary>
        public const byte INIT_SEQUENCE_ID = 4;

        /// <summary>
        /// The active program part id diagnostic data identifier (DID).
        /// </summary>
        public const UInt16 DATA_IDENTIFIER = 0xF1B0;
        /// <summary>
        /// The unique identity of the diagnostic identifier.
        /// </summary>
        private const string UID = "ActiveProgramPartId";

        /// <summary>
        /// Active program part IDs.
        /// </summary>
        private static readonly Dictionary<byte, string> ActiveProgramPartIdText = new Dictionary<byte, string>
        {
            { BOOTLOADER_ID, "Bootloader" },
            { APPLICATION_ID, "Application" },
            { FLASH_BOOTLOADER_UPDATE_APPLICATION_ID, "Flash Bootloader Update Application" },
            { TEST_LOADER_ID, "Test Loader" },
            { INIT_SEQUENCE_ID, "Init Sequence" },
        };

        /// <summary>
        /// Text for unknown active program part ID.
        /// </summary>
        private const string UNKNOWN_ACTIVE_PROGRAMM_PART_ID_TEXT = "The active program part ID ({0}) is unknown.";

        /// <summary>
        /// The active program part ID.
        /// </summary>
        public byte ActiveProgramPartId { get; private set; }

        /// <summary>
        /// The DID.
        /// </summary>
        public UInt16 DID { get { return DATA_IDENTIFIER; } }

        /// <summary>
        /// If the program part id is the flash bootloader application.
        /// </summary>
        public bool IsFlashBootloaderApplicationActive { get { return ActiveProgramPartId == FLASH_BOOTLOADER_UPDATE_APPLICATION_ID; } }

        /// <summary>
        /// The unique identity of the diagnostic identifier.
        /// </summary>
        public string Uid { get { return UID; } set { } }

        /// <summary>
        /// Any byte is accepted; values outside the five known part ids are kept and only reported
        /// as unknown by ToString.
        /// </summary>
        public DidF1B0(byte activeProgramPartId)
        {
            ActiveProgramPartId = activeProgramPartId;
        }

        public override string ToString()
        {
            string activeProgramPartIdString;

            // Lookup falls back to a formatted message so an unrecognised id such as 7 prints "The
            // active program part ID (7) is unknown." instead of throwing.
            if (!ActiveProgramPartIdText.TryGetValue(ActiveProgramPartId, out activeProgramPartIdString))
            {
                activeProgramPartIdString = String.Format(UNKNOWN_ACTIVE_PROGRAMM_PART_ID_TEXT, ActiveProgramPartId);
            }

            return activeProgramPartIdString;
        }
    }
}
