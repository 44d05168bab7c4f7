namespace Selviria.IoM.AppFramework.Core.Configuration
{
    /// <summary>
    /// Marks a part of the application wide configuration kept in an
    /// <see cref="IConfigurationCollection"/>.
    /// </summary>
    public interface IConfigurationSection
    {
    }
}
