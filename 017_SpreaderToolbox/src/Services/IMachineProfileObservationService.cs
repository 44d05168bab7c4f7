/*
 * Contract for starting and stopping observation of a MachineProfile; diary-state messages are
 * delivered through a settable callback, and the service is disposed asynchronously.
 */
using System;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using SpreaderToolbox.MQTT;
using SpreaderToolbox.MQTT.Diary;

namespace SpreaderToolbox.Services
{
    public interface IMachineProfileObservationService : IAsyncDisposable
    {
        /// <summary>
        /// A single Action property, so assigning with = replaces any earlier handler, while +=
        /// combines handlers.
        /// </summary>
        Action<Message<DiaryStateTopic, DiaryStatePayload>> DiaryUpdateMessageReceived { get; set; }

        Task Observe(MachineProfile profile);
        
        Task StopObserving(MachineProfile profile);
    }
}
