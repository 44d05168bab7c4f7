namespace Selviria.SelmeRo.CommonTypes.Public.Toolbox.DTOs
{
    /// <summary>
    /// The answer to posting history elements; the app reads nothing from it.
    /// </summary>
    public class HistoryElementRevisionResponse
    {
    }
}
