/*
 * Acts as a progress sink for Bluetooth scanning: each peripheral reported through Report is
 * logged by name at debug level, and nothing is stored.
 */
using System;
using Selviria.IoM.AppFramework.BLE;
using Selviria.IoM.AppFramework.Core.Logging;

namespace SpreaderToolbox.Services.System;

public class BluetoothDiscoveryObserver : IProgress<IBlePeripheral>
{
	private readonly TaggedLogger _logger;

	public BluetoothDiscoveryObserver(TaggedLogger logger)
	{
		_logger = logger;
	}

	public void Report(IBlePeripheral blePeripheral)
	{
		_logger.Debug("Discovered device " + blePeripheral.Name);
	}
}
