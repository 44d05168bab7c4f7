/*
 * Ranks app filter entries by how similar they are to a reference entry. FindSimilar materialises
 * the input once and passes it to ProcessThings. ProcessThings filters by machine types and
 * countries, then adds points for search tokens, a country match and the closeness of each numeric
 * value. Related values form groups, and only the best score in each group counts. Scores are
 * written into each element's rank, so the caller's objects change, and only elements with a rank
 * of zero or more are returned, highest first.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.MaterialTestDependencies;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

/// <summary>
/// Helper for the App Filter
/// </summary>
public static class SearchHelper
{
    /// <summary>
    /// elements must not be null, because ToList is called on it. An empty input returns an empty
    /// list straight away.
    /// </summary>
    public static IEnumerable<AppFilterElement> FindSimilar(this IEnumerable<AppFilterElement> elements, IAppFilterElement filterElement)
    {
        var result = new List<AppFilterElement>();
        var appFilterElements = elements.ToList();
        return !appFilterElements.Any() ? result : ProcessThings(filterElement, appFilterElements, result);
    }

    private static IEnumerable<AppFilterElement> ProcessThings(IAppFilterElement filterElement, List<AppFilterElement> appFilterElements, List<AppFilterElement> result) {
        // A null filterElement yields an empty result and leaves every rank untouched.
        if (filterElement != null) {
            foreach (var element in appFilterElements.ToList())
            {
                if (element != null) {
                    // The reset happens before the filters below, so skipped elements also end
                    // with rank 0 even though they are not returned.
                    element.rank = 0;
                    // An element whose machineTypes is null always passes. Otherwise at least one
                    // of its entries must appear in the filter's list, so an empty list or a null
                    // filter list skips the element.
                    if (element.machineTypes?.Any(x => filterElement.machineTypes?.Contains(x) ?? false) == false) {
                        continue;
                    }

                    // Each non-empty, space-separated token that occurs in the lower-cased name
                    // adds 30, and repeated tokens count again. For example, "ab ab" against the
                    // name "Abc" adds 60.
                    if (!string.IsNullOrEmpty(filterElement.searchName)) {
                        var lowerName = element.name?.ToLower();
                        foreach (var s in filterElement.searchName?.Split(' ')?.Where(x => !string.IsNullOrEmpty(x)) ?? Array.Empty<string>()) {
                            if (lowerName?.Contains(s.ToLower()) ?? false) {
                                element.rank += 30;
                            }
                        }
                    }

                    // The same token loop runs against the element's own searchName, worth 15 per
                    // token.
                    if (!string.IsNullOrEmpty(filterElement.searchName)) {
                        var lowerSearchName = element.searchName?.ToLower();
                        foreach (var s in filterElement.searchName?.Split(' ')?.Where(x => !string.IsNullOrEmpty(x)) ?? Array.Empty<string>()) {
                            if (lowerSearchName?.Contains(s.ToLower()) ?? false) {
                                element.rank += 15;
                            }
                        }
                    }

                    // Country scoring and filtering run only when both countries are non-empty. An
                    // exact, case-sensitive match adds 5.
                    if (!string.IsNullOrEmpty(element.country) && !string.IsNullOrEmpty(filterElement.country)) {
                        element.rank += element.country.Equals(filterElement.country) ? 5 : 0;
                        // A non-empty include-only list must contain the filter's country, and a
                        // non-empty exclusion list must not, otherwise the element is dropped.
                        if (element.countriesIncludeOnly?.Any() == true && element.countriesIncludeOnly?.Contains(filterElement.country) == false) {
                            continue;
                        }

                        if (element.countriesExcluded?.Any() == true && element.countriesExcluded?.Contains(filterElement.country) == true) {
                            continue;
                        }
                    }

                    // Each value scores 5 minus ten times the absolute difference. A difference of
                    // 0.2 adds 3, 0.5 adds 0, and 0.8 subtracts 3.
                    if (filterElement.n != null && element.n != null) {
                        element.rank += 5 - (Math.Abs((filterElement.n.Value - element.n.Value) * 10));
                    }

                    // p and p205 form one group, and only the higher of the available scores is
                    // added.
                    var phosphorusScores = new List<double>();
                    if (filterElement.p != null && element.p != null) {
                        phosphorusScores.Add(5 - (Math.Abs((filterElement.p.Value - element.p.Value) * 10)));
                    }

                    if (filterElement.p205 != null && element.p205 != null) {
                        phosphorusScores.Add(5 - (Math.Abs((filterElement.p205.Value - element.p205.Value) * 10)));
                    }

                    if (phosphorusScores.Count > 0) {
                        element.rank += phosphorusScores.Max();
                    }

                    if (filterElement.k != null && element.k != null) {
                        element.rank += 5 - (Math.Abs((filterElement.k.Value - element.k.Value) * 10));
                    }

                    var sulfurScores = new List<double>();
                    if (filterElement.s != null && element.s != null) {
                        sulfurScores.Add(5 - (Math.Abs((filterElement.s.Value - element.s.Value) * 10)));
                    }

                    if (filterElement.so3 != null && element.so3 != null) {
                        sulfurScores.Add(5 - (Math.Abs((filterElement.so3.Value - element.so3.Value) * 10)));
                    }

                    if (sulfurScores.Count > 0) {
                        element.rank += sulfurScores.Max();
                    }

                    // ca, cao and caco3 form one group, scored by its best entry in the same way.
                    var calciumScores = new List<double>();
                    if (filterElement.ca != null && element.ca != null) {
                        calciumScores.Add(5 - (Math.Abs((filterElement.ca.Value - element.ca.Value) * 10)));
                    }

                    if (filterElement.cao != null && element.cao != null) {
                        calciumScores.Add(5 - (Math.Abs((filterElement.cao.Value - element.cao.Value) * 10)));
                    }

                    if (filterElement.caco3 != null && element.caco3 != null) {
                        calciumScores.Add(5 - (Math.Abs((filterElement.caco3.Value - element.caco3.Value) * 10)));
                    }

                    if (calciumScores.Count > 0) {
                        element.rank += calciumScores.Max();
                    }

                    var magnesiumScores = new List<double>();
                    if (filterElement.mgo != null && element.mgo != null) {
                        magnesiumScores.Add(5 - (Math.Abs((filterElement.mgo.Value - element.mgo.Value) * 10)));
                    }

                    if (filterElement.mgco3 != null && element.mgco3 != null) {
                        magnesiumScores.Add(5 - (Math.Abs((filterElement.mgco3.Value - element.mgco3.Value) * 10)));
                    }

                    if (magnesiumScores.Count > 0) {
                        element.rank += magnesiumScores.Max();
                    }

                    // weight1L uses a factor of 50, so a difference of 0.1 scores 0 and 0.2 scores
                    // -5.
                    if (filterElement.weight1L != null && element.weight1L != null) {
                        element.rank += 5 - (Math.Abs((filterElement.weight1L.Value - element.weight1L.Value) * 50));
                    }

                    if (filterElement.kdMittel != null && element.kdMittel != null) {
                        element.rank += 5 - (Math.Abs((filterElement.kdMittel.Value - element.kdMittel.Value) * 10));
                    }

                    // This is reached only when no filter above has hit continue.
                    result.Add(element);
                }
            }
        }

        // Negative ranks are dropped. For example, a name token worth 30 plus an n difference of 4
        // scoring -35 gives -5, and the element is removed. Ties keep their input order, because
        // the sort is stable.
        return result.Where(x => x.rank >= 0).OrderByDescending(x => x.rank).ToList();
    }
}
