/*
 * Picks the step factory for the running platform once, at construction, and passes every Create
 * call on to it. Android gets a factory that also receives the Bluetooth permission service, while
 * iOS gets one without it.
 */
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.BLE.Permissions;
using Microsoft.Extensions.Logging;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    internal sealed class PlatformAwareStepFactory : IStepFactory
    {
        private readonly IStepFactory factory;

        public PlatformAwareStepFactory(
            IPlatformServices platformServices, 
            IBleFramework framework, 
            IBluetoothPermissionService bluetoothPermissionService,
            ILoggerFactory loggerFactory)
        {
            if (platformServices.RuntimePlatform == Device.Android)
            {
                this.factory = new AndroidStepFactory(framework, bluetoothPermissionService, loggerFactory);
            }
            else if (platformServices.RuntimePlatform == Device.iOS)
            {
                this.factory = new iOSStepFactory(framework, loggerFactory);
            }
            else
            {
                // Any platform other than Android or iOS fails here with NotSupportedException
                // naming that platform. No instance is created, so Create can never run without an
                // inner factory.
                throw new NotSupportedException($"Not supported platform: {platformServices.RuntimePlatform}");
            }
        }

        public IStepCollection Create(Context context)
        {
            return this.factory.Create(context);
        }
    }
}
