namespace Selviria.SelmeRo.CommonTypes.Public.System
{
    /// <summary>
    /// File entry attached to a work sheet.
    /// </summary>
    public class FileStore
    {
    }
}
