/*
 * Per-user app settings that PropertyService stores as a single JSON entry.
 */
namespace SpreaderToolbox.Core.Models
{
    using System.Collections.Generic;

    public class UserSetting
    {
        private DiaryFilter diaryFilter;

        /// <summary>
        /// DiaryFilter starts as a new instance so a fresh setting always has one; the strings and
        /// CountryFilter stay null until set, and a null DiaryFilter in stored JSON replaces this
        /// default.
        /// </summary>
        public UserSetting()
        {
            diaryFilter = new();
        }

        #region Properties

        public bool OnlyWifi { get; set; }

        public string Language { get; set; }

        public string Country { get; set; }

        public bool FilterActive { get; set; }

        public string DeviceId { get; set; }

        public List<string> CountryFilter { get; set; }

        public DiaryFilter DiaryFilter
        {
            get { return diaryFilter; }
            set
            {
                diaryFilter = value;
            }
        }

        #endregion Properties
    }
}
