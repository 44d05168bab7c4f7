/*
 * Starts and stops periodic status sending; disposable for cleanup.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.ProductDatabase.Protocol {
	public interface IStatusSenderService : IDisposable {
		Task Start(CancellationToken cancellationToken = default);
		void Stop();
	}
}
