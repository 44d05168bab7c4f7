using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Prism.Ioc;
using Selviria.IoM.AppFramework.Core.InterfaceTemplates;

namespace SpreaderToolbox.ArgusXTOnline.Dataflow;

/// <summary>
///     Builds the blocks of a Dataflow network from the services of a container and links them by the
///     type of the events they carry.
/// </summary>
public class DataflowBuilder
{
    private readonly IContainerProvider _container;

    /// <summary>
    ///     All blocks run on one exclusive scheduler, so a service that serves several blocks is never
    ///     called by two of them at the same time.
    /// </summary>
    private readonly ExecutionDataflowBlockOptions _options = new()
    {
        TaskScheduler = new ConcurrentExclusiveSchedulerPair().ExclusiveScheduler
    };

    public DataflowBuilder(IContainerProvider container)
    {
        _container = container;
    }

    /// <summary>
    ///     A source block that offers every event the service raises through Received.
    /// </summary>
    public ISourceBlock<TEvent> Receiver<TService, TEvent>()
        where TService : IReceiver<TEvent>
        where TEvent : EventArgs
    {
        var block = new BufferBlock<TEvent>();
        _container.Resolve<TService>().Received += (_, e) => block.Post(e);
        return block;
    }

    /// <summary>
    ///     A block that passes each input through the service's Transform and offers the non-null
    ///     results.
    /// </summary>
    public IPropagatorBlock<TInput, TOutput> Transform<TService, TInput, TOutput>()
        where TService : ITransform<TInput, TOutput>
        where TOutput : class
    {
        var service = _container.Resolve<TService>();
        return new TransformManyBlock<TInput, TOutput>(input =>
        {
            var output = service.Transform(input);
            return output is null ? Array.Empty<TOutput>() : new[] { output };
        }, _options);
    }

    /// <summary>
    ///     A block that posts each input to the service.
    /// </summary>
    public ITargetBlock<TInput> Sink<TService, TInput>()
        where TService : ISink<TInput>
    {
        var service = _container.Resolve<TService>();
        return new ActionBlock<TInput>(service.Post, _options);
    }

    /// <summary>
    ///     A block that offers a value only when it differs from the one before.
    /// </summary>
    public IPropagatorBlock<T, T> DistinctUntilChanged<T>()
    {
        var filter = new DistinctUntilChanged<T>();
        return new TransformManyBlock<T, T>(filter.Transform, _options);
    }

    public DataflowBuilder Link<T>(ISourceBlock<T> source, ITargetBlock<T> target)
    {
        source.LinkTo(target);
        return this;
    }

    /// <summary>
    ///     Offers every output of the source to each of the targets.
    /// </summary>
    public DataflowBuilder Broadcast<T>(ISourceBlock<T> source, params ITargetBlock<T>[] targets)
    {
        var broadcast = new BroadcastBlock<T>(null);
        source.LinkTo(broadcast);
        foreach (var target in targets)
            broadcast.LinkTo(target);
        return this;
    }
}
