/*
 * Turns the generic telemetry signal stream into a dedicated event: it subscribes to the signal
 * source on construction, ignores every signal whose descriptor is not MobileTestResultProcessed,
 * and raises Received with a new empty argument object for each match. Disposing detaches the
 * handler so no further signals reach it.
 */
using System;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using SpreaderToolbox.Services.Telemetry;

namespace SpreaderToolbox.ArgusXTOnline.MobileTest.Services
{
    public class MachineMobileTestResultProcessed : SafeDisposable, IMachineMobileTestResultProcessed
    {
        readonly ISignalSource _signalSource;

        public MachineMobileTestResultProcessed(ISignalSource signalSource)
        {
            _signalSource = signalSource;
            _signalSource.Received += OnSignalReceived;
        }

        public event EventHandler<MobileTestResultProcessedEventArgs> Received;

        void OnSignalReceived(object sender, SignalEventArgs e)
        {
            if (e.Descriptor != SpreaderDescriptor.MobileTestResultProcessed)
                return;

            Received?.Invoke(this, new MobileTestResultProcessedEventArgs());
        }

        protected override void Dispose(bool disposing)
        {
            _signalSource.Received -= OnSignalReceived;
        }
    }
}
