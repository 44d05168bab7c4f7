namespace Selviria.IoM.AppFramework.Core.Configuration
{
    /// <summary>
    /// The application wide configuration: one section per section type, added by the setups and
    /// read by the services.
    /// </summary>
    public interface IConfigurationCollection
    {
        /// <summary>
        /// Adds the section under <typeparamref name="T"/>, replacing a section added before
        /// under the same type.
        /// </summary>
        void AddSection<T>(T section) where T : class;

        /// <exception cref="ConfigurationException">No section has been added under <typeparamref name="T"/>.</exception>
        T GetSection<T>() where T : class;
    }
}
