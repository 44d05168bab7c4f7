/*
 * Scan handling contract. SetResult must come before EvaluateResult, which reads the stored scan
 * and updates QrState.
 */
using SpreaderToolbox.QR.Enums;
using System.Threading.Tasks;
using ZXing;

namespace SpreaderToolbox.QR.Services
{
    public interface IQrService
    {
        void SetResult(Result scanResult);
        Task EvaluateResult();

        QrState QrState { get; set; }

        Task<bool> SyncDataSheet(string payload, string keyType);
    }
}
