using System;
using System.Collections.Concurrent;

namespace Selviria.IoM.AppFramework.Core.Configuration
{
    /// <summary>
    /// Keeps the sections by the type they were added under, so a section is read back through
    /// the same interface it was added as.
    /// </summary>
    public sealed class ConfigurationCollection : IConfigurationCollection
    {
        private readonly ConcurrentDictionary<Type, object> sections = new();

        public void AddSection<T>(T section) where T : class
        {
            sections[typeof(T)] = section ?? throw new ArgumentNullException(nameof(section));
        }

        public T GetSection<T>() where T : class
        {
            if (sections.TryGetValue(typeof(T), out var section))
            {
                return (T)section;
            }

            throw new ConfigurationException($"No configuration section of type {typeof(T).FullName} has been added", ConfigurationErrorCode.SECTION_NOT_FOUND);
        }
    }
}
