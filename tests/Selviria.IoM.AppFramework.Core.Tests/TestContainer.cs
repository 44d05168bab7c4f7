using System.Reflection;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Hooking;
using Selviria.IoM.AppFramework.Core.IoC;
using Selviria.IoM.AppFramework.Core.Threading;

namespace Selviria.IoM.AppFramework.Core.Tests;

/// <summary>
/// A small container for the tests: singletons by type, several implementations resolved as
/// IEnumerable, constructors filled from the registrations.
/// </summary>
internal sealed class TestContainer : IDependencyContainer
{
    /// <summary>
    /// Registering a type again replaces its earlier registration.
    /// </summary>
    private readonly Dictionary<Type, Func<object>> registrations = new();
    private readonly Dictionary<Type, List<Type>> multiple = new();

    public void RegisterSingleton(Type interfaceType, Type implementationType)
    {
        // Lazy builds the singleton on first Resolve and returns that same instance afterwards.
        var instance = new Lazy<object>(() => Create(implementationType));
        registrations[interfaceType] = () => instance.Value;
    }

    public void RegisterSingleton<TInterface, TImplementation>() where TInterface : class where TImplementation : TInterface
        => RegisterSingleton(typeof(TInterface), typeof(TImplementation));

    public void RegisterSingleton(Type interfaceType, object implementation) => registrations[interfaceType] = () => implementation;

    public void RegisterSingleton<TInterface>(TInterface implementation) => RegisterSingleton(typeof(TInterface), implementation!);

    public void RegisterMultipleType<TInterface, TImplementation>() where TInterface : class where TImplementation : TInterface
    {
        if (!multiple.TryGetValue(typeof(TInterface), out var list)) multiple[typeof(TInterface)] = list = new();
        list.Add(typeof(TImplementation));
    }

    /// <summary>
    /// Transient: a new instance on every Resolve.
    /// </summary>
    public void RegisterTransient(Type interfaceType, Type implementationType) => registrations[interfaceType] = () => Create(implementationType);

    public void RegisterTransient<TInterface, TImplementation>() where TInterface : class where TImplementation : TInterface
        => RegisterTransient(typeof(TInterface), typeof(TImplementation));

    public void RegisterFactory(Type interfaceType, Func<IDependencyContainer, object> implementationFactory) => registrations[interfaceType] = () => implementationFactory(this);

    public void RegisterFactory<TInterface>(Func<IDependencyContainer, TInterface> factory) => RegisterFactory(typeof(TInterface), c => factory(c)!);

    public bool IsRegistered<TInterface>() where TInterface : class => registrations.ContainsKey(typeof(TInterface));

    public TInterface Resolve<TInterface>() => (TInterface)Resolve(typeof(TInterface));

    /// <summary>
    /// Lookup order: explicit registration, then IEnumerable&lt;T&gt; from multiple registrations,
    /// then direct construction of the requested type.
    /// </summary>
    public object Resolve(Type interfaceType)
    {
        if (registrations.TryGetValue(interfaceType, out var factory)) return factory();
        if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
        {
            var element = interfaceType.GetGenericArguments()[0];
            // An element type with no registrations yields an empty array, not an error.
            var items = multiple.TryGetValue(element, out var types) ? types.Select(Create).ToArray() : Array.Empty<object>();
            // A typed T[] is needed: an object[] could not be cast to IEnumerable<T>.
            var array = Array.CreateInstance(element, items.Length);
            items.CopyTo(array, 0);
            return array;
        }
        // An interface has no constructors, so reaching this line with one makes First throw
        // InvalidOperationException.
        return Create(interfaceType);
    }

    private object Create(Type type)
    {
        // Takes the constructor, public or not, with the most parameters that are all registered,
        // generic or concrete; First throws if none qualifies.
        var ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .OrderByDescending(c => c.GetParameters().Length)
            .First(c => c.GetParameters().All(p => registrations.ContainsKey(p.ParameterType) || p.ParameterType.IsGenericType || !p.ParameterType.IsAbstract));
        return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
    }
}

internal sealed class TestPlatform : MainAndPoolSchedulerPair, IPlatform
{
    public TestPlatform() : base(TaskScheduler.Default) { }

    public IHookRegistry Hooks { get; } = new HookRegistry();
}
