namespace SpreaderToolbox.Core.Extensions
{
    using System.Linq;
    using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;

    public static class MaterialFavoriteExtensions
    {
        /// <summary>
        /// An EasyMix favourite is a blend: its fertiliser is made of mix components.
        /// </summary>
        public static bool IsEasyMix(this MaterialFavorite materialFavorite) =>
            materialFavorite?.appFilterElement?.appFilterMixComponents?.Any() == true;
    }
}
