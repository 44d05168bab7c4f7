/*
 * Declares a Received event whose arguments are an EventArgs subtype T.
 */
using System;

namespace Selviria.IoM.AppFramework.Core.InterfaceTemplates
{
    public interface IReceiver<T> where T : EventArgs
    {
        public event EventHandler<T> Received;
    }
}
