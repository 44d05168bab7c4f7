using ValreZo;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using Selviria.IoM.AppFramework.Core.Messaging;

namespace Selviria.IoM.AppFramework.BLE.CAN;

/// <summary>
/// Raw CAN frames over the CAN bus channel of the first connected adapter, without any transport
/// layer; the J1939 client of the older stack runs on top of it.
/// </summary>
public interface IRawCan : ICanClient, IWriter< CanMessage >, IReceiver< MessageEventArgs< CanMessage > >, IDisposable
{
}
