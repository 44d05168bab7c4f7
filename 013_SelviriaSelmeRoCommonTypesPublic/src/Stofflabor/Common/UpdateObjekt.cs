/*
 * A batch of changes for type T: lists of objects to create and to update, plus a list of strings
 * for deletions.
 */
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

public class UpdateObjekt<T> where T : class
{
    public List<T>? createObjects { get; set; }
    public List<T>? updateObjects { get; set; }
    public List<string>? deleteObjects { get; set; }

}
