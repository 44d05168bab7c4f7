/*
 * Collects objects a connection uses so they can be looked up by type or by name, and owns the
 * disposable ones. Disposables are pushed onto a stack and disposed in reverse order of adding
 * when the set is disposed. Once the set is disposed, further disposables handed to Add are
 * disposed at once instead of being kept. Synchronous IDisposable instances are wrapped so both
 * kinds share one asynchronous disposal loop.
 */
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#nullable enable

namespace Selviria.IoM.AppFramework.BLE.Connection
{
    internal sealed class FeatureSet : SafeAsyncDisposable
    {
        private readonly ILogger<FeatureSet> logger;
        private readonly HashSet<object> features = new HashSet<object>();
        private readonly Dictionary<string, object> namedFeatures = new Dictionary<string, object>();
        /// <summary>
        /// Stack order makes disposal last-in, first-out, so a feature added after another is torn
        /// down before it.
        /// </summary>
        private readonly Stack<IAsyncDisposable> disposables = new Stack<IAsyncDisposable>();

        public FeatureSet(ILoggerFactory loggerFactory)
        {
            logger = loggerFactory.CreateLogger<FeatureSet>(this);
        }

        public ValueTask Add(IAsyncDisposable disposable)
        {
            if (Disposed)
            {
                return disposable.DisposeAsync();
            }
            AddFeature(disposable);
            disposables.Push(disposable);
            // Returns an already completed ValueTask; nothing asynchronous happens when the
            // disposable is kept.
            return default!;
        }

        public void Add(IDisposable disposable)
        {
            if (Disposed)
            {
                disposable.Dispose();
                return;
            }
            AddFeature(disposable);
            disposables.Push(new AsyncWrapper(disposable));
        }

        public async ValueTask Add(object feature)
        {
            // IDisposable is tested first, so an object implementing both interfaces is kept
            // through the synchronous wrapper.
            switch (feature)
            {
                case IDisposable disposable:
                    Add(disposable);
                    break;
                case IAsyncDisposable disposable:
                    await Add(disposable);
                    break;
                default:
                    if (!Disposed)
                    {
                        AddFeature(feature);
                    }
                    break;
            }
        }

        public async ValueTask Add(string name, IAsyncDisposable disposable)
        {
            await Add(disposable).ConfigureAwait(false);
            // The indexer overwrites, so a later feature with the same name replaces the earlier
            // one for Resolve<T>(string).
            namedFeatures[name] = disposable;
        }
        public void Add(string name, IDisposable disposable)
        {
            Add(disposable);
            namedFeatures[name] = disposable;
        }

        public async ValueTask Add(string name, object feature)
        {
            switch (feature)
            {
                case IDisposable disposable:
                    Add(name, disposable);
                    break;
                case IAsyncDisposable disposable:
                    await Add(name, disposable);
                    break;
                default:
                    if (!Disposed)
                    {
                        AddFeature(name, feature);
                    }
                    break;
            }
        }

        private void AddFeature(object feature)
        {
            features.Add(feature);
        }

        private void AddFeature(string name, object feature)
        {
            namedFeatures[name] = feature;
            AddFeature(feature);
        }

        public T Resolve<T>()
        {
            // Searches a HashSet, whose order is not defined, so when several features match T any
            // one of them may be returned.
            var feature = features
                .FirstOrDefault(feature => feature is T);
            if (feature == null)
            {
                throw new KeyNotFoundException($"No feature of type {typeof(T).FullName} has been added previously");
            }
            return (T)feature;
        }

        public T Resolve<T>(string name)
        {
            if (!namedFeatures.TryGetValue(name, out var feature))
            {
                throw new KeyNotFoundException($"No feature with name {name} has been added previously");
            }

            if (feature is T t)
            {
                return t;
            }
            throw new KeyNotFoundException($"Feature with name {name} has been added previously but is of type {feature.GetType().FullName} and doesn't conform to {typeof(T).FullName}");
        }

        protected override async ValueTask DisposeAsync(bool disposing)
        {
            // When disposing is false only the leak warning is logged and nothing held is
            // disposed.
            if (!disposing)
            {
                logger.LogWarning("Object leaked! Be sure to dispose this object!");
                return;
            }

            while (disposables.Count > 0)
            {
                var disposable = disposables.Pop();
                try
                {
                    await disposable.DisposeAsync().ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    // A failing disposable is logged and skipped so the remaining ones are still
                    // disposed; popping means this loop disposes none of them twice.
                    logger.LogWarning(exception, "Exception occured while disposing instance of type {typename}.", disposable.GetType().FullName);
                }
            }
        }

        /// <summary>
        /// Adapts an IDisposable to IAsyncDisposable by disposing synchronously and returning a
        /// completed ValueTask.
        /// </summary>
        private sealed class AsyncWrapper : SafeAsyncDisposable
        {
            private readonly IDisposable disposable;

            public AsyncWrapper(IDisposable disposable)
            {
                this.disposable = disposable;
            }

            protected override ValueTask DisposeAsync(bool disposing)
            {
                if (disposing)
                {
                    disposable.Dispose();
                }
                return default;
            }
        }
    }
}
