/*
 * SettingHistoryElement whose Id is always the empty string; the cell rows and tap callback pass
 * unchanged to the base constructor.
 */
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Table;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SpreaderToolbox.Models.UI
{
    public class InitialSpreadSettingHistoryElement : SettingHistoryElement
    {
        public InitialSpreadSettingHistoryElement(IList<Row<CellSpecGridItemViewModel>> cellSpecs, System.Func<SettingHistoryElement, Task> onItemTapped)
            : base(cellSpecs, onItemTapped, string.Empty)
        {
        }
    }
}
