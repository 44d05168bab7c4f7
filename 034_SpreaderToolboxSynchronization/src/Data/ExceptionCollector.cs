/*
 * Runs actions one after another, catching their exceptions, then reports them together. Each Run
 * appends a caught exception to a list that is created on the first failure. ThrowIfAny throws one
 * AggregateException holding all of them in order, and does nothing if every action succeeded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SpreaderToolbox.Synchronization.Data
{
    [ExcludeFromCodeCoverage]
    internal sealed class ExceptionCollector
    {
        private List<Exception>? exceptions;

        public void Run(Action unsafeAction)
        {
            try
            {
                unsafeAction();
            }
            catch (Exception exception)
            {
                if (exceptions is null)
                {
                    exceptions = new List<Exception>() {exception};
                }
                else
                {
                    exceptions.Add(exception);
                }
            }
        }

        /// <summary>
        /// Passes state through to the action so the action need not capture it.
        /// </summary>
        public void Run<T>(Action<T> unsafeAction, T state)
        {
            try
            {
                unsafeAction(state);
            }
            catch (Exception exception)
            {
                if (exceptions is null)
                {
                    exceptions = new List<Exception>() {exception};
                }
                else
                {
                    exceptions.Add(exception);
                }
            }
        }

        /// <summary>
        /// The list is never cleared, so a second call throws again with the same exceptions.
        /// </summary>
        public void ThrowIfAny()
        {
            if (exceptions is not null)
            {
                throw new AggregateException("Failed to delete some files", exceptions);
            }
        }
    }
}
