using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable CS8714 // the nullable types don't match -- which is incorrect as TryGetValue contains the proper nullability semantics

namespace Selviria.IoM.ProductDatabase.Protocol
{
    /// <summary>
    /// A thread-safe list with helper functions to manage <see cref="ExpectedMessage{T}"/> instances.
    /// </summary>
    /// <typeparam name="T">The actual payload type to be handled</typeparam>
    internal sealed class ExpectedMessageCollection<T> : IExpectedMessageCollection<T>
    {
        /// <summary>
        /// This list is also the lock object; every access goes through a lock on it.
        /// </summary>
        private readonly List<ExpectedMessage<T>> expectedMessages = new();

        /// <summary>
        /// Adds an expectation
        /// </summary>
        /// <param name="expectation">The expectation to add</param>
        public void Add(ExpectedMessage<T> expectation)
        {
            lock (this.expectedMessages)
            {
                this.expectedMessages.Add(expectation);
            }
        }

        /// <summary>
        /// Removes an expectation
        /// </summary>
        /// <param name="expectation">The expectation to remove</param>
        public void Remove(ExpectedMessage<T> expectation)
        {
            lock (this.expectedMessages)
            {
                this.expectedMessages.Remove(expectation);
            }
        }

        /// <summary>
        /// Tries to find an expected message matching the given predicate and removes it from the collection
        /// </summary>
        /// <param name="predicate">The predicate to find the expectation with</param>
        /// <param name="expectation">The matching expectation, null if none was found</param>
        /// <returns>true if such an expectation exists, false otherwise</returns>
        public bool TryFulfill(Predicate<ExpectedMessage<T>> predicate, [MaybeNullWhen(returnValue: false)] out ExpectedMessage<T> expectation)
        {
            lock (this.expectedMessages)
            {
                // Only the first matching expectation in insertion order is fulfilled, so with
                // duplicates the oldest waiter wins.
                var index = this.expectedMessages.FindIndex(predicate);
                if (index == -1)
                {
                    expectation = default;
                    return false;
                }

                expectation = this.expectedMessages[index];
                // Removal happens under the same lock as the search so two receivers cannot fulfil
                // the same expectation.
                this.expectedMessages.RemoveAt(index);
                return true;
            }
        }
    }
}
