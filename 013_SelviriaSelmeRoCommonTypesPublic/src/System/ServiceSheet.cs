namespace Selviria.SelmeRo.CommonTypes.Public.System
{
    /// <summary>
    /// Service sheet of a work sheet.
    /// </summary>
    public class ServiceSheet
    {
    }
}
