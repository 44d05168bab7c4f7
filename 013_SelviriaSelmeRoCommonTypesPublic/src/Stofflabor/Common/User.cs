/*
 * User document stored under the collection name "user" and extending GeneralHeader. It holds a
 * user name, a passwort string, and id lists for machine profiles, diaries and customer requests.
 * Despite its name, materialTestIds holds MaterialFavorite objects rather than strings.
 */
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;

public class User : GeneralHeader
{
    public string? userName { get; set; }
    public string? passwort { get; set; }
    public List<string>? machineProfilesIds { get; set; }
    public List<string>? diaryIds { get; set; }
    public List<MaterialFavorite>? materialTestIds { get; set; }
    public List<string>? customerRequestsIds { get; set; }
    public override string collection => "user";
    public override int? collectionId { get; }
}
