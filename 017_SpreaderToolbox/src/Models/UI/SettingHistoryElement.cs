/*
 * Entry in a settings history list with display text, an image, cell-spec grid rows and an Id
 * fixed at construction. TapCommand hands this element to the supplied callback, so the handler
 * knows which entry was tapped.
 */
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Table;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI
{
    public class SettingHistoryElement
    {
        public string SettingName { get; set; }
        public string Origin { get; set; }
        public ImageSource ImageSource { get; set; }
        public ICommand TapCommand { get; } 
        public IList<Row<CellSpecGridItemViewModel>> CellSpecs { get; }
        public string Id { get; }

        public SettingHistoryElement(IList<Row<CellSpecGridItemViewModel>> cellSpecs, System.Func<SettingHistoryElement, Task> onItemTapped, string id)
        {
            Id = id;
            CellSpecs = cellSpecs;           
            // The callback is read only when the command executes, so a null callback fails on tap
            // rather than at construction.
            TapCommand = new AsyncCommand(() => { return onItemTapped.Invoke(this); });
        }
    }
}
