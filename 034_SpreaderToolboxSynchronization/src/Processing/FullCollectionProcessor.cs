/*
 * Replaces the entire contents of one database collection with a new batch of items. Process turns
 * the input into a non-empty array, opens the collection for the content group through the
 * registry, counts the old items, deletes them all and inserts the new ones, then logs both
 * counts. A failure during these database steps is logged and rethrown wrapped in a
 * ProcessingException. Invalid input throws its ProcessingException directly, before the database
 * is touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Processing
{
    /// <summary>
    /// Processor that deletes any previous items in the database collection of type
    /// <typeparamref name="T" /> and replaces them with the response
    /// </summary>
    /// <typeparam name="T">Type of object in the response</typeparam>
    internal sealed class FullCollectionProcessor<T> : ICollectionProcessor<T>
    {
        private readonly IDatabaseRegistry databaseRegistry;
        private readonly ILogger logger;

        /// <summary>
        /// Initialize processor
        /// </summary>
        /// <param name="databaseRegistry">Registry to obtain source database from</param>
        /// <param name="logger">Logger to use for logging</param>
        public FullCollectionProcessor(IDatabaseRegistry databaseRegistry, ILoggerFactory logger)
        {
            this.databaseRegistry = databaseRegistry;
            this.logger = logger.CreateLogger("Sync");
        }

        /// <inheritdoc />
        public async Task Process(IEnumerable<T> item)
        {
            // The interface overload takes no content group, so the items land in the collection
            // of the Basic group.
            await Process(item, Models.ContentGroup.Basic).ConfigureAwait(false);
        }

        public async Task Process(IEnumerable<T> item, Identifiable contentGroup)
        {
            // Validation runs outside the try, so a null or empty input throws without the "Failed
            // to process" error log and leaves the existing collection as it is.
            T[] items = ValidateResponse(item);

            try
            {
                var collection = databaseRegistry.GetOrOpenCollection<T>(contentGroup);

                // The old count is read before the delete and is used only in the debug message.
                int previousCount = await collection.CountAsync().ConfigureAwait(false);

                // The delete runs before the insert, so the collection ends up holding only the
                // new batch: 5 old items and 3 new ones leave 3.
                await collection.DeleteAllAsync().ConfigureAwait(false);

                await collection.InsertAsync(items).ConfigureAwait(false);

                logger.LogDebug($"Replaced {previousCount} previous items by {items.Length} new items of type {typeof(T).FullName}");
            }
            catch (Exception ex)
            {
                string message = $"Failed to process {items.Length} items of type {typeof(T).FullName}";
                logger.LogError(message + ": " + ex.Message);
                throw new ProcessingException(message, ex);
            }
        }

        private static T[] ValidateResponse(IEnumerable<T> enumerable)
        {
            if (enumerable is null)
            {
                throw new ProcessingException($"{typeof(T).Name} list is null");
            }

            // An input that is already an array is used directly. Any other sequence is enumerated
            // once here, so the insert and the log messages all see the same items.
            T[] items = enumerable as T[] ?? enumerable.ToArray();

            // Rejecting an empty list means a response with zero items never wipes the collection.
            if (items.Length == 0)
            {
                throw new ProcessingException($"{typeof(T).Name} list is empty");
            }

            return items;
        }
    }
}
