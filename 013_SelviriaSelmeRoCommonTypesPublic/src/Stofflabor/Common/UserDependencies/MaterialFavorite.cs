/*
 * Holds a user's saved material favorite whose equality and hashing rest only on its id, so two
 * instances with the same id match in sets and dictionaries whatever their other fields hold.
 */
using System;
using System.Collections.Generic;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies
{
    public class MaterialFavorite
    {
        public MaterialFavorite()
        {
        }

        internal MaterialFavorite(string id)
        {
            this.id = id;
        }

        public string id { get; init; }
        public DateTime? lastUsage { get; set; }

        public AppFilterElement appFilterElement { get; set; }
        public List<MixComponent> easyMixComponents { get; set; }

        public string userHint { get; set; }
        public bool? hasStar { get; set; }
        public bool? isInvalid { get; set; }

        public override bool Equals(object obj)
        {
            // The cast gives null for any object that is not a MaterialFavorite, and the private
            // overload then reports it as unequal.
            return Equals(obj as MaterialFavorite);
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        private bool Equals(MaterialFavorite materialFavorite)
        {
            return materialFavorite != null && materialFavorite.id.Equals(id);
        }
    }
}
