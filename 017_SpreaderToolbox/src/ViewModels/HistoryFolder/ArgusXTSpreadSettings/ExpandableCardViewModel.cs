/*
 * One day's card in the history list. Its title is the date in the current culture's long date
 * format, and it owns a spread settings table. The expand command flips IsExpanded, which also
 * switches the arrow icon. Add forwards a new element to the table and raises change notifications
 * only while the card is expanded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using Selviria.IoM.UIFramework;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.IoM.UIFramework.ViewModels.Table;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Xamarin.Forms;

namespace SpreaderToolbox.ViewModels.HistoryFolder.ArgusXTSpreadSettings
{
    public class ExpandableCardViewModel : ObservableObject, IExpandableViewModel
    {
        private readonly SpreadSettingsTableViewModel _table;
        private bool _isExpanded;
        private static readonly ImageSource ARROW_DOWN = Icons.ARROW_DOWN.ToIconFont("UIFrameworkIcons", null, 24d);
        private static readonly ImageSource ARROW_UP = Icons.ARROW_UP.ToIconFont("UIFrameworkIcons", null, 24d);

        public ITableGridViewModel Table => _table;

        public string Title { get; }

        public ImageSource ExpandableImageSource => IsExpanded ? ARROW_UP : ARROW_DOWN;

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                // SetProperty returns true only when the value actually changes, so the icon
                // notification is raised only on a real toggle.
                if (SetProperty(ref _isExpanded, value))
                {
                    OnPropertyChanged(nameof(ExpandableImageSource));
                }
            }
        }

        public ICommand ExpandCommand { get; set; }

        public DateTime Date { get; }

        public ExpandableCardViewModel(DateTime date, IList<HistoryElement> historyElements)
        {
            Date = date;
            Title = date.ToString("D", CultureInfo.CurrentCulture);
            _table = new SpreadSettingsTableViewModel(historyElements);
            ExpandCommand = new RelayCommand(() => { IsExpanded = !IsExpanded; });
        }

        public void Add(HistoryElement historyElement)
        {
            // A collapsed card still gets the new row, but neither the table nor the card raises a
            // notification for it.
            _table.Add(historyElement, IsExpanded);
            if (IsExpanded)
            {
                OnPropertyChanged(nameof(Table));
            }
        }
    }
}
