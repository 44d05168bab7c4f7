/*
 * A list row for a machine profile, with name, numeric value, selection state and optional info
 * text plus an info icon.
 */
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.Intern
{
    public class MachineProfileListViewItem
    {
        public string Name { get; set; } = string.Empty;
        public string Info { get; set; } = string.Empty;
        public double Value { get; set; }
        public bool IsInfoAvailable { get; set; }
        /// <summary>
        /// Calls ToIconFont with the "UIFrameworkIcons" font on every read instead of caching the
        /// result.
        /// </summary>
        public ImageSource InfoIconImageSource => Icons.INFO.ToIconFont("UIFrameworkIcons");
        public bool IsSelected { get; set; }

        public MachineProfileListViewItem()
        {
            
        }

        /// <summary>
        /// Leaves Info empty and IsInfoAvailable false, so a row built this way shows no info.
        /// </summary>
        public MachineProfileListViewItem(string name, double value, bool isSelected)
        {
            Name = name;
            Value = value;
            IsSelected = isSelected;
        }
        
    }
}
