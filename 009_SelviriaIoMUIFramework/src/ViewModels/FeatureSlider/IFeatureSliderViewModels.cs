using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.FeatureSlider
{
    public interface IFeatureSliderViewModel
    {
        IReadOnlyList<IFeatureSliderItemViewModel> Items { get; }
        Task Init(CancellationToken cancellationToken = default);
        bool HandleInitFailure(Exception exception);
    }

    public interface IFeatureSliderItemViewModel
    {
        string Title { get; }
        IReadOnlyList<BulletinViewModel> Descriptions { get; }
        ImageSource ImageSource { get; }
        Size? ImageSize { get; }
        string ButtonTitle { get; set; }
        ICommand ButtonCommand { get; set; }
        bool IsButtonVisible { get; set; }
    }
}
