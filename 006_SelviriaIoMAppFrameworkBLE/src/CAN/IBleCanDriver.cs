using Zenvabex.API.Can;
using Zenvabex.Can;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using Selviria.IoM.AppFramework.Core.Messaging;

namespace Selviria.IoM.AppFramework.BLE.CAN;

/// <summary>
/// The gateway link as a CAN driver of the bus stack: CAN messages are written to and read from the
/// CAN bus channel of the first connected adapter.
/// </summary>
public interface IBleCanDriver : ICanDriver, ICanClient, IWriter< CanMessage >, IReceiver< MessageEventArgs< CanMessage > >
{
}
