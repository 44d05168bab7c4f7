/*
 * Declares asynchronous REST calls for Diary records: paged listing, unpaged listing, single
 * fetch, create, replace and delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Newtonsoft.Json.Linq;

namespace SpreaderToolbox.DependencyServices.RestInterfaces
{
    public interface IDiaryRestService
    {
        /// <summary>
        /// The two paged overloads differ only in filter form, key-value pairs or a JSON array, and
        /// isAnd defaults to true. Because both filters default to null, a call without a typed
        /// filter argument cannot pick between them.
        /// </summary>
        public Task<List<Diary>> GetAll(
            int size,
            int page,
            List<KeyValuePair<string, string>> queryParams = null,
            bool isAnd = true
        );

        public Task<List<Diary>> GetAll(
            int size,
            int page,
            JArray filterArray = null,
            bool isAnd = true
        );

        public Task<List<Diary>> GetAllAsList(
            List<KeyValuePair<string, string>> queryParams = null,
            bool isAnd = true
        );

        public Task<Diary> GetAllOneById(string id);

        /// <summary>
        /// Create and Delete report only a bool, while Put returns the resulting Diary.
        /// </summary>
        public Task<bool> PostWithoutResponse(Diary data);

        public Task<Diary> Put(Diary data);

        public Task<bool> Delete(string id);
    }
}
