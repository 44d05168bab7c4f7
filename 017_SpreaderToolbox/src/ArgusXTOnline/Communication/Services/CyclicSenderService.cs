/*
 * Runs one background loop that, once per interval, collects messages from every cyclic provider
 * and hands them one at a time to the message sender, pausing a fixed delay after each. The loop
 * starts in the constructor and stops after the instance is disposed. Exceptions from a provider
 * or from the sender are logged and skipped, so one failing provider or message does not end the
 * cycle.
 */
using System;
using Selviria.IoM.AppFramework.Core.Logging;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core;
using Nito.AsyncEx;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;

namespace SpreaderToolbox.ArgusXTOnline.Communication.Services
{
    public class CyclicSenderService : SafeDisposable
    {
        private static readonly TimeSpan SEND_INTERVAL = Spec.CYCLIC_SEND_INTERVAL;
        private static readonly TimeSpan SEND_DELAY = Spec.CYCLIC_SEND_DELAY;

        private readonly IMessageSender _messageSender;
        private readonly ICyclicMessageProvider[] _senders;
        private readonly CancellationTokenSource _sendCancellation = new CancellationTokenSource();
        private readonly TaggedLogger _logger;

        public CyclicSenderService(IMessageSender messageSender, System.Collections.Generic.IEnumerable<ICyclicMessageProvider> senders, IIoMLogger logger)
        {
            _messageSender = messageSender;
            _senders = senders.ToArray();
            _logger = logger.WithTag("ArgusXT-online");

            // Starts the loop without awaiting it. The fields above must be set first, because the
            // loop reads them and runs on this thread up to its first await.
            SendContinuously().Ignore();
        }

        protected override void Dispose(bool disposing)
        {
            // Only requests cancellation. The loop checks it at the top of each cycle, so a cycle
            // in progress still finishes its sends and delays.
            _sendCancellation.Cancel();
        }

        private async Task SendContinuously()
        {
            while (!_sendCancellation.IsCancellationRequested)
            {
                TimeSpan interval = SEND_INTERVAL;

                // SelectMany is lazy, so each provider's messages are created only when the
                // foreach reaches that provider, just before they are sent.
                var messagesToSend = _senders.SelectMany(CreateMessages);
                foreach (var message in messagesToSend)
                {
                    try
                    {
                        // The bool returned by Send is not checked, so a message the sender
                        // refuses (for example, before address claim) is not retried.
                        await _messageSender.Send(message).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        _logger.Warning($"Message sender threw an exception when attempting to send message {message}: {e}");
                    }

                    // Each send uses one delay from the cycle's budget. With a 100 ms interval and
                    // a 10 ms delay, three messages leave 70 ms to wait below. If the messages use
                    // up the whole interval, no extra wait is added and the next cycle starts at
                    // once.
                    interval -= SEND_DELAY;
                    await Task.Delay(SEND_DELAY).ConfigureAwait(false);
                }

                if (interval > TimeSpan.Zero)
                {
                    await Task.Delay(interval).ConfigureAwait(false);
                }
            }
        }

        private IMessage[] CreateMessages(ICyclicMessageProvider sender)
        {
            try
            {
                // ToArray runs inside the try, so exceptions thrown while a lazy provider iterates
                // are caught here as well, instead of escaping into the send loop.
                return sender.CreateMessages().ToArray();
            }
            catch (Exception e)
            {
                _logger.Warning($"Message sender {sender} threw an exception when creating messages: {e}");
                return Array.Empty<IMessage>();
            }
        }
    }
}
