/*
 * Declares two awaitable navigation operations, one of them taking a page name.
 */
using System.Threading.Tasks;

namespace SpreaderToolbox.CalibrationAid.Services
{
    public interface ICalibrationAidNavigationService
    {
        Task GoToCalibrationAid();
        Task ShowFeatureSlider(string pageName);
    }
}
