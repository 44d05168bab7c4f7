using Prism.Mvvm;
using SpreaderToolbox.Enum;

namespace SpreaderToolbox.Models.Intern.Filter
{
    /// <summary>
    /// Diary sort state. Each setter goes through SetProperty, which raises PropertyChanged only
    /// when the value actually differs. On construction both sorts are disabled and both directions
    /// hold default(FilterType).
    /// </summary>
    public class DiaryFilter : BindableBase
    {
        #region Variables
        /// <summary>
        /// The field names differ in spelling from their properties; bindings use the property
        /// names.
        /// </summary>
        private bool _dateSort;
        private FilterType _diarySortDirection;
        private bool _materialSort;
        private FilterType _materialSortDiraction;
        #endregion

        #region Properties 
        /// <summary>
        /// save state of sorting by date, true for enable, false for disable
        /// </summary>
        public bool dateSort
        {
            get => _dateSort;
            set => SetProperty(ref _dateSort, value);
        }
        /// <summary>
        /// save sorting direction of diary, "ascending" sorting order for sorting the diary entries ascending by date,
        /// "descending" sorting order for descending by date 
        /// </summary>
        public FilterType diarySortDirection
        {
            get => _diarySortDirection;
            set => SetProperty(ref _diarySortDirection, value);
        }
        /// <summary>
        /// save state of sorting by material, true for enable, false for disable
        /// </summary>
        public bool materialSort
        {
            get => _materialSort;
            set => SetProperty(ref _materialSort, value);
        }
        /// <summary>
        /// save sorting direction of material, "ascending" sorting order for sorting the diary entries ascending with the name of the material,
        /// "descending" sorting order for descending sort
        /// </summary>
        public FilterType materialSortDiraction
        {
            get => _materialSortDiraction;
            set => SetProperty(ref _materialSortDiraction, value);
        }
        #endregion
    }
}
