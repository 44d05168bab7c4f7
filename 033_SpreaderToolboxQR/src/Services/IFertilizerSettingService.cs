/*
 * Contract for saving a key package's fertilizers and spread settings and reporting the outcome as
 * a QrState.
 */
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Sync;
using SpreaderToolbox.QR.Enums;
using System.Threading.Tasks;

namespace SpreaderToolbox.QR.Services
{
    public interface IFertilizerSettingService
    {
        Task<QrState> InsertFertilizerAndSettings(KeySyncPackage keySyncPackage);
    }
}
