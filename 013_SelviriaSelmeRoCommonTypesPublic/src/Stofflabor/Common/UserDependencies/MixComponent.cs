namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies
{
    /// <summary>
    /// Component of an EasyMix favourite; a favourite with a list of them opens as a mix.
    /// </summary>
    public class MixComponent
    {
    }
}
