/*
 * Builds a starred, valid favorite from a filter element, stamped with the local current time. Its
 * id is the caller's id, else the element's countryRelId, else a new LiteDB ObjectId.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using LiteDB;
using System;

namespace SpreaderToolbox.Extensions
{
    public static class AppFilterElementExtensions
    {
        public static MaterialFavorite CreateFavorite(this AppFilterElement appFilterElement, string id = null)
        {
          // A null or empty countryRelId means the element has no id yet, so a fresh ObjectId is
          // used.
          var isFallbackRelativeToCountry = string.IsNullOrEmpty(appFilterElement.countryRelId);
            if (id is null)
            {
                id = isFallbackRelativeToCountry
                    ? ObjectId.NewObjectId().ToString()
                    : appFilterElement.countryRelId; 
            }
            var favorite = new MaterialFavorite()
            {
                appFilterElement = appFilterElement,
                 hasStar = true,
                  isInvalid = false,
                   lastUsage = DateTime.Now,
                   id = id
            };
            // The passed element is changed in place: an empty countryRelId takes the favorite id,
            // even an id the caller gave.
            if(isFallbackRelativeToCountry)
            {
              favorite.appFilterElement.countryRelId = favorite.id;
            }
            return favorite;
        }
    }
}
