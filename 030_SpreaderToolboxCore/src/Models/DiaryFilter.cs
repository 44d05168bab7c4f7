/*
 * Holds the diary list's sort choices: a flag and a FilterType direction for sorting by date, and
 * a second pair for sorting by material. The properties pass straight through to their backing
 * fields, so a new instance starts with both flags false and both directions at the enum's zero
 * value.
 */
namespace SpreaderToolbox.Core.Models
{
    using SpreaderToolbox.Enum;

    public class DiaryFilter
    {
        private bool dateSort;
        private FilterType diarySortDirection;
        private bool materialSort;
        private FilterType materialSortDirection;

        #region Properties

        public bool DateSort
        {
            get { return dateSort; }
            set
            {
                dateSort = value;
            }
        }

        public FilterType DiarySortDirection
        {
            get { return diarySortDirection; }
            set
            {
                diarySortDirection = value;
            }
        }

        public bool MaterialSort
        {
            get { return materialSort; }
            set
            {
                materialSort = value;
            }
        }

        public FilterType MaterialSortDirection
        {
            get { return materialSortDirection; }
            set
            {
                materialSortDirection = value;
            }
        }

        #endregion Properties
    }
}
