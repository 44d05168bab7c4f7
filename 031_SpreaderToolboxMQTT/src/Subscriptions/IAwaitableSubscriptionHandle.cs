/*
 * A subscription handle that also exposes a task yielding a payload of the handled type.
 */
using System.Threading.Tasks;

namespace SpreaderToolbox.MQTT.Subscriptions
{
    public interface IAwaitableSubscriptionHandle<TTopic, TPayload> : ISubscriptionHandle<TTopic, TPayload>
        where TTopic : ITopic, new()
    {
        Task<TPayload> Completion { get; }
    }
}
