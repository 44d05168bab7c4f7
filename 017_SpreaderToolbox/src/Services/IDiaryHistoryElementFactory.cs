/*
 * Builds SettingHistoryElement items from a Diary and wires each to an asynchronous tap callback.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.Models.UI;

namespace SpreaderToolbox.Services
{
    public interface IDiaryHistoryElementFactory
    {
        /// <summary>
        /// global:: is required because System here would resolve to the
        /// SpreaderToolbox.Services.System namespace.
        /// </summary>
        IEnumerable<SettingHistoryElement> Create(Diary diary, global::System.Func<SettingHistoryElement, Task> onItemTapped);
    }
}
