/*
 * Lazily yields the non-null discs, each given in place a publicName: its own if non-empty, else
 * name if non-empty, else type, else "default". A null sequence yields nothing.
 */
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;

namespace SpreaderToolbox.Extensions {
  public static class DiscPublicNameFixer {
    public static IEnumerable<Disc> EnsurePublicName(this IEnumerable<Disc> discs) {
      if (discs == null)
        yield break;

      foreach (var item in discs) {
        var publicName = !string.IsNullOrEmpty(item?.publicName)
          ? item.publicName
          : !string.IsNullOrEmpty(item?.name)
            ? item.name
            : item?.type ?? "default";
        if (item != null) {
          item.publicName = publicName;
          yield return item;
        }
      }
    }
  }
}
