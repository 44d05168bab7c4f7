/*
 * Base type for command requests, each of which turns itself into the byte frame to send.
 */
using System;

namespace Selviria.IoM.AppFramework.BLE.Hardware.Spec
{
    public abstract class BleCommandRequest
    {
        public abstract ReadOnlyMemory<byte> ToFrame();
    }
}
