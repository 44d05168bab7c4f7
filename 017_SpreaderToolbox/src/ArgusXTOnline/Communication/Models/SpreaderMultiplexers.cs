using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Models
{
    /// <summary>
    /// The multiplexers of the spreader's messages, by the names the signal descriptors use. A
    /// message sent to the spreader has the multiplexer <see cref="Spec"/> gives the message that
    /// carries the descriptors of that name (written out here: the descriptors are built before the
    /// services). The multiplexers of the messages received from the spreader are given nowhere in
    /// this version: they are marked not available (all bits set), so no received frame is taken
    /// for them.
    /// </summary>
    public static class SpreaderMultiplexers
    {
        /// <summary>
        /// J1939 reads a field with all bits set as "not available".
        /// </summary>
        private const byte NOT_AVAILABLE = 0xFF;

        extension(Multiplexer)
        {
            /// <summary>
            /// UOW5, carried by the <see cref="Heartbeat"/>.
            /// </summary>
            public static Multiplexer OperationWeightToSpreader5 => new(0x10);

            /// <summary>
            /// UOW1, carried by the <see cref="MobileTestResultMessage"/>.
            /// </summary>
            public static Multiplexer OperationWeightToSpreader1 => new(0x40);

            /// <summary>
            /// Tram0, carried by the <see cref="CurrentTramlineNormValuesMessage"/>.
            /// </summary>
            public static Multiplexer OperationWeightToSpreader16 => new(0x50);

            /// <summary>
            /// Pairs, carried by the <see cref="PT1OfTramlinePairsMessage"/>.
            /// </summary>
            public static Multiplexer OperationWeightToSpreader17 => new(0x51);

            /// <summary>
            /// P4, carried by the <see cref="AnomalyDetectionSpreadingTableMessage"/>.
            /// </summary>
            public static Multiplexer OperationWeightToSpreader18 => new(0x52);

            /// <summary>
            /// Carried by the <see cref="ArgusXTSettingsMessage"/>.
            /// </summary>
            public static Multiplexer OperationWeightToSpreader19 => new(0x53);

            /// <summary>
            /// Carried by the <see cref="SpreadSettingIDMessage"/>.
            /// </summary>
            public static Multiplexer SpreaderReferenceSetting => new(0x54);

            /// <summary>
            /// Carried by the <see cref="EasyCheckTimestampMessage"/>.
            /// </summary>
            public static Multiplexer SpreaderEasyCheckMaterial => new(0x55);

            // Received from the spreader; their values are not in this version (see above).
            public static Multiplexer ModularPowerTransmissionA => new(NOT_AVAILABLE);
            public static Multiplexer MachineWeather => new(NOT_AVAILABLE);
            public static Multiplexer SpreaderDisc => new(NOT_AVAILABLE);
            public static Multiplexer Shutter => new(NOT_AVAILABLE);
            public static Multiplexer OperationWeightSpreader1 => new(NOT_AVAILABLE);
            public static Multiplexer SpreaderHardwareSetupInfo => new(NOT_AVAILABLE);
            public static Multiplexer Argus => new(NOT_AVAILABLE);
            public static Multiplexer MachineControl => new(NOT_AVAILABLE);
            public static Multiplexer ArgusXTWorkingStrategy => new(NOT_AVAILABLE);
            public static Multiplexer Ignore => new(NOT_AVAILABLE);
            public static Multiplexer MobileTestRigMenuResult => new(NOT_AVAILABLE);
        }
    }
}
