using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using SpreaderToolbox.ArgusXTOnline.Communication.Services;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.MobileTest.Models;

namespace SpreaderToolbox.ArgusXTOnline.MobileTest.Services
{
    /// <summary>
    /// Sends a mobile test result cyclically until the machine reports it processed.
    /// </summary>
    public interface ISendMobileTestResultToMachine : ISink<MobileTestResultArgs>, ISink<MobileTestResultProcessedEventArgs>, ICyclicMessageProvider
    {
    }

    /// <summary>
    /// Raises the mobile test results of the app with the diary reference and signal values they
    /// were taken with.
    /// </summary>
    public interface IMobileTestResultReceiver : IReceiver<MobileTestResultArgs>
    {
    }

    /// <summary>
    /// Raised when the machine reports a mobile test result processed.
    /// </summary>
    public interface IMachineMobileTestResultProcessed : IReceiver<MobileTestResultProcessedEventArgs>
    {
    }
}
