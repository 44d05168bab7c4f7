namespace Selviria.IoM.AppFramework.Core.Hooking
{
    /// <summary>
    /// Untyped base of every hook, so hooks of any parameter type can be kept together.
    /// </summary>
    public interface IHook
    {
    }

    /// <summary>
    /// The contravariant parameter lets a hook for a base parameter type stand where a hook for a
    /// derived type is expected.
    /// </summary>
    public interface IHook <in T> : IHook
    {
        void Trigger(T parameter);
    }
}
