/*
 * Saves and loads text content addressed by a file name.
 */
namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface ISaveNLoad
    {
        void SaveText(string filename, string text);
        string LoadText(string filename);
    }
}
