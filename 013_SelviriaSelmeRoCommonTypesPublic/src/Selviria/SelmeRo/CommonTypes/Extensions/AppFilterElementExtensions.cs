/*
 * Builds a starred, valid MaterialFavorite around an app filter element, with its last usage set
 * to now. The element's countryRelId serves as the favorite's id when the element already has one.
 */
using System;
using System.Net.Http.Headers;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using MongoDB.Bson;

namespace Selviria.SelmeRo.CommonTypes.Extensions
{
    public static class AppFilterElementExtensions
    {
        public static MaterialFavorite CreateFavorite(this AppFilterElement appFilterElement, string? id = null)
        {
            // An element whose countryRelId is null or empty counts as new.
            var isNew = string.IsNullOrEmpty(appFilterElement.countryRelId);
            // An id passed by the caller always wins. Otherwise a new element gets a fresh
            // ObjectId, and an existing element reuses its countryRelId.
            id ??= isNew ? ObjectId.GenerateNewId().ToString() : appFilterElement.countryRelId!;
            var newFavorite = new MaterialFavorite(id)
            {
                appFilterElement = appFilterElement,
                hasStar = true,
                isInvalid = false,
                lastUsage = DateTime.Now
            };
            if (isNew)
            {
                // Only for new elements: the favorite's id is written back as the element's
                // countryRelId, so the link holds both ways.
                newFavorite.appFilterElement.countryRelId = newFavorite.id;
            }

            return newFavorite;
        }
    }
}
