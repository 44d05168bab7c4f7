/*
 * Holds inserted signals in an in-memory list and hands them to a wrapped repository in one batch,
 * both once the list grows past its size limit and when the object is disposed. Pop and Peek serve
 * buffered entries first and ask the wrapped repository only for the shortfall. Deletes try the
 * buffer before the wrapped repository. Each public operation locks the list, so the calls it
 * makes into the wrapped repository also run under that lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Telemetry.Core.Persistence.Models;
using SignalDto = Selviria.IoM.AppFramework.Telemetry.Core.Persistence.Models.SignalDto;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Persistence
{
    internal sealed class BufferedSignalRepository : SafeDisposable, ISignalRepository
    {
        /// <summary>
        /// With this default limit, the 2001st single insert triggers a flush.
        /// </summary>
        public const int DEFAULT_BUFFER_SIZE = 2000;

        private readonly ISignalRepository underlyingRepository;
        /// <summary>
        /// Pending signals not yet written to the wrapped repository; the list is also the lock
        /// object for every operation here.
        /// </summary>
        private readonly List<SignalDto> buffer = new List<SignalDto>();
        private readonly int size;

        public BufferedSignalRepository(ISignalRepository underlyingRepository) : this(underlyingRepository, DEFAULT_BUFFER_SIZE)
        {
        }

        public BufferedSignalRepository(ISignalRepository underlyingRepository, int size)
        {
            this.underlyingRepository = underlyingRepository;
            this.size = size;
        }

        public void Insert(SignalDto signal)
        {
            EnsureUndisposed();
            lock (buffer)
            {
                buffer.Add(signal);
                // The check runs after adding, so the list may hold exactly size entries; with
                // size 2000, the insert that brings it to 2001 writes all 2001 out.
                if (buffer.Count > size)
                {
                    Flush();
                }
            }
        }

        public void Insert(IEnumerable<SignalDto> signals)
        {
            EnsureUndisposed();
            lock (buffer)
            {
                // The whole batch is added before the check, so one large call can push the list
                // far past size before it is flushed.
                buffer.AddRange(signals);
                if (buffer.Count > size)
                {
                    Flush();
                }
            }
        }

        public void Wipe()
        {
            EnsureUndisposed();
            lock (buffer)
            {
                buffer.Clear();
                underlyingRepository.Wipe();
            }
        }

        public bool IsEmpty
        {
            get
            {
                EnsureUndisposed();
                lock (buffer)
                {
                    // Only the buffer count is read under the lock; the wrapped repository is
                    // asked after the lock is released.
                    if (buffer.Count > 0)
                    {
                        return false;
                    }
                }

                return underlyingRepository.IsEmpty;
            }
        }

        public IEnumerable<SignalDto> Pop(int amount)
        {
            EnsureUndisposed();
            lock (buffer)
            {
                // Example: with 3 buffered and amount 5, all 3 are taken, the buffer is cleared
                // and the wrapped repository is asked for the remaining 2.
                if (buffer.Count >= amount)
                {
                    var signals = new SignalDto[amount];

                    buffer.CopyTo(0, signals, 0, amount);
                    buffer.RemoveRange(0, amount);

                    return signals;
                }
                else
                {
                    var signalsFromBuffer = buffer.ToArray();
                    buffer.Clear();
                    var signals = underlyingRepository.Pop(amount - signalsFromBuffer.Length);

                    // Union is evaluated lazily, when the caller enumerates the result, and yields
                    // no entry twice by equality.
                    return signalsFromBuffer.Union(signals);
                }
            }
        }

        public IEnumerable<SignalDto> Peek(int amount)
        {
            EnsureUndisposed();
            lock (buffer)
            {
                if (buffer.Count >= amount)
                {
                    var signals = new SignalDto[amount];

                    buffer.CopyTo(0, signals, 0, amount);

                    return signals;
                }
                else
                {
                    var signalsFromBuffer = buffer.ToArray();
                    var signals = underlyingRepository.Peek(amount - signalsFromBuffer.Length);

                    return signalsFromBuffer.Union(signals);
                }
            }
        }

        public int DeleteMany(IEnumerable<SignalDto> signals)
        {
            EnsureUndisposed();
            var count = 0;
            lock (buffer)
            {
                foreach (var signal in signals)
                {
                    // Because of ||, the wrapped repository is only asked when the signal was not
                    // in the buffer; count totals the signals removed from either place.
                    if (buffer.Remove(signal) || underlyingRepository.Delete(signal))
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        public bool Delete(SignalDto signal)
        {
            EnsureUndisposed();
            lock (buffer)
            {
                return buffer.Remove(signal) || underlyingRepository.Delete(signal);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // Buffered entries are written out before the wrapped repository is disposed; if that
            // write throws ObjectDisposedException, the entries are dropped and disposal
            // continues.
            try
            {
                lock (buffer)
                {
                    Flush();
                }
            }
            catch (ObjectDisposedException)
            {
            }

            if (underlyingRepository is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }

        private void Flush()
        {
            // Callers hold the lock; the list itself is passed and then cleared, so the wrapped
            // repository must consume the entries before Insert returns.
            underlyingRepository.Insert(buffer);

            buffer.Clear();
        }
    }
}
