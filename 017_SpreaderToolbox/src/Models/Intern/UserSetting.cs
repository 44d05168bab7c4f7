using System.Collections.Generic;
using SpreaderToolbox.Models.Intern.Filter;
using Prism.Mvvm;

namespace SpreaderToolbox.Models.Intern
{
    /// <summary>
    /// Class, saves the setting of this app
    /// </summary>
    public class UserSetting : BindableBase
    {
        private DiaryFilter _diaryFilter;

        /// <summary>
        /// The diary filter is created here, so diaryFilter is non-null unless null is assigned
        /// later.
        /// </summary>
        public UserSetting()
        {
            _diaryFilter = new DiaryFilter();
        }
        
        /// <summary>
        /// Only diaryFilter raises change notifications; the other properties are plain, and
        /// countryFilter starts null.
        /// </summary>
        public bool onlyWifi { get; set; }
        /// <summary>
        /// Saves the Language as ISO-Code
        /// </summary>
        public string language { get; set; }
        /// <summary>
        /// Country code of the configured country
        /// </summary>
        public string country { get; set; }
        /// <summary>
        /// save state of material filtering
        /// </summary>
        public bool filterActive { get; set; }
        /// <summary>
        /// save id of this device
        /// </summary>
        public string deviceId { get; set; }
        /// <summary>
        /// save all selected countries for the material filter
        /// </summary>
        public List<string> countryFilter { get; set; }
        /// <summary>
        /// save diary filter
        /// </summary>
        public DiaryFilter diaryFilter { get => _diaryFilter; set => SetProperty(ref _diaryFilter, value); }

    }
}
