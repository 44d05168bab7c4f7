/*
 * Adapts storage of one type for callers who work with another type. A load reads the backing type
 * and maps it forward, and a save maps back and then writes. Mapping runs on every call and
 * nothing is cached, so each load builds a new object.
 */
using System;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Authentication.Models;

namespace Selviria.IoM.AppFramework.Authentication.Storage
{
    internal class MappingObjectStorage<TObject, TBacking> : IObjectStorage<TObject> where TObject : class where TBacking : class
    {
        private readonly IObjectStorage<TBacking> backingStorage;
        private readonly IMapper<TBacking, TObject> objectMapper;
        private readonly IMapper<TObject, TBacking> backingMapper;

        public MappingObjectStorage(IObjectStorage<TBacking> backingStorage, IMapper<TBacking, TObject> objectMapper, IMapper<TObject, TBacking> backingMapper)
        {
            this.backingStorage = backingStorage;
            this.objectMapper = objectMapper;
            this.backingMapper = backingMapper;
        }

        /// <summary>
        /// Factory for a single mapper that converts in both directions, such as UserUserDtoMapper;
        /// the same instance fills both mapper slots.
        /// </summary>
        public static MappingObjectStorage<TObject, TBacking> Create<TMapper>(ObjectStorage<TBacking> backingStorage, TMapper mapper)
            where TMapper : class, IMapper<TObject, TBacking>, IMapper<TBacking, TObject>
        {
            return new MappingObjectStorage<TObject, TBacking>(backingStorage, mapper, mapper);
        }

        public async Task<TObject> LoadAsync(TObject defaultValue = null)
        {
            var backingInstance = await backingStorage.LoadAsync().ConfigureAwait(false);
            // When nothing is stored, defaultValue is returned and the mapper is never called.
            if (backingInstance == null)
                return defaultValue;
            return objectMapper.Map(backingInstance);
        }

        public Task SaveAsync(TObject instance)
        {
            var backingInstance = backingMapper.Map(instance);
            // Throws before storage is touched, so an existing stored value stays as it was.
            if (backingInstance == null)
                throw new InvalidOperationException($"Unable to persist an instance of type {typeof(TObject)}. The underlying mapper returned no backing object");
            return backingStorage.SaveAsync(backingInstance);
        }

        /// <summary>
        /// Deletes the backing entry directly, with no mapping step.
        /// </summary>
        public void Remove() => backingStorage.Remove();
    }
}
