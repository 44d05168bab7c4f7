/*
 * Declares the asynchronous contract for creating, reading and deleting SpreadSetting records.
 * List queries and deletion are scoped by an Identifiable, while single lookups take only an id
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.DependencyServices.ModelServiceInterfaces
{
    public interface ISpreadSettingService
    {
        public Task CreateManySpreadSetting(List<SpreadSetting> spreadSetting);

        public Task<SpreadSetting> GetOneById(string id);

        public Task<SpreadSetting> GetOneCustomById(string id);

        /// <summary>
        /// When findExpression is omitted it stays null, so only the Identifiable scopes the query.
        /// </summary>
        public Task<IEnumerable<SpreadSetting>> GetSpreadSettings(
            Identifiable identifiable,
            Expression<Func<SpreadSetting, bool>> findExpression = null
        );

        public Task DeleteSpreadSetting(Identifiable identifiable, string id);
    }
}
