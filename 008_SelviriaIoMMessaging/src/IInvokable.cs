/*
 * Synchronous counterpart of IAsyncInvokable: one call taking a contravariant parameter.
 */
namespace Selviria.IoM.Messaging
{
    internal interface IInvokable<in T>
    {
        void Invoke(T param);
    }
}
