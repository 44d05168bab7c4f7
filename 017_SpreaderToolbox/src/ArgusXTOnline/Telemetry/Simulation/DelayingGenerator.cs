/*
 * Wraps an async sequence so that each item is held back by a fixed delay after the inner sequence
 * produces it, pacing simulated telemetry. The same cancellation token reaches both the inner
 * enumerator and the delay, so cancelling interrupts a pending wait with an exception.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.ArgusXTOnline.Telemetry.Simulation
{
    public class DelayingGenerator<T> : IAsyncEnumerable<T>
    {
        private readonly IAsyncEnumerable<T> inner;
        private readonly TimeSpan delay;

        public DelayingGenerator(IAsyncEnumerable<T> inner, TimeSpan delay)
        {
            this.inner = inner;
            this.delay = delay;
        }

        public async IAsyncEnumerator<T> GetAsyncEnumerator(CancellationToken cancellationToken = default)
        {
            var enumerator = inner.WithCancellation(cancellationToken).ConfigureAwait(false).GetAsyncEnumerator();
            try
            {
                while (await enumerator.MoveNextAsync())
                {
                    var current = enumerator.Current;
                    await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
                    yield return current;
                }
            }
            finally
            {
                // Runs on normal end, early break or cancellation, so the inner enumerator is
                // disposed in each case.
                await enumerator.DisposeAsync();
            }
        }
    }
}
