/*
 * Bluetooth contract exposing software info and diagnose text as observable properties, a
 * connection target event, connection cancelling and product transfer.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.BLE.Connection;
using SpreaderToolbox.ProductDatabase.Models;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IBluetoothService : INotifyPropertyChanged
    {
        double SoftwareInfo { get; }

        string Diagnose { get; }

        event EventHandler<ConnectionStateEventArgs> ConnectionTargetChanged;

        Task CancelConnection();

        /// <summary>
        /// The transfer reports its outcome as a bool, and the token defaults to none, so it cannot
        /// be cancelled unless a token is passed.
        /// </summary>
        Task<bool> TransferProducts(
            IProductSet products,
            CancellationToken cancellationToken = default
        );
    }
}
