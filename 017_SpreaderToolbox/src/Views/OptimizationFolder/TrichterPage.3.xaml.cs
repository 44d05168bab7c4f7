namespace SpreaderToolbox.Views.OptimizationFolder
{
    public partial class TrichterPage
    {
    }
}
