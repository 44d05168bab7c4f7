using Selviria.IoM.AppFramework.Core.Functional;
using Selviria.IoM.AppFramework.Core.Threading.Exchange;

namespace Selviria.IoM.AppFramework.Core.Tests;

public class CoreTypesTests
{
    [Fact]
    public void ResultUnwrapsValueOrError()
    {
        var success = new Result<int, Exception>(3);
        var failure = new Result<int, Exception>(new InvalidOperationException("no"));

        Assert.Equal("3", success.Unwrap(v => v.ToString(), e => e.Message));
        Assert.Equal("no", failure.Unwrap(v => v.ToString(), e => e.Message));
        Assert.False(failure.IsSuccess);
        // GetValue on a failure throws rather than returning a default.
        Assert.Throws<InvalidOperationException>(() => failure.GetValue());
    }

    [Fact]
    public void EitherUnwrapsLeftOrRightAndFiltersLefts()
    {
        var items = new[] { Either<string, int>.Left("a"), Either<string, int>.Right(2), Either<string, int>.Left("b") };

        Assert.Equal(new[] { "a", "2", "b" }, items.Select(e => e.Unwrap(l => l, r => r.ToString())));
        // GetLeftValues keeps the order and drops the Right.
        Assert.Equal(new[] { "a", "b" }, items.GetLeftValues());
        Assert.Equal(Either<string, int>.Right(2), items[1]);
        // Equality covers the side as well as the content.
        Assert.NotEqual(Either<string, string>.Left("x"), Either<string, string>.Right("x"));
    }

    /// <summary>
    /// Records each request and never answers, so only TryCompleteNext or the timeout can finish
    /// one.
    /// </summary>
    private sealed class Dispatcher : IRequestDispatcher<string, string>
    {
        public List<string> Sent { get; } = new();

        public Task Send(string request, FutureResponse<string> futureResponse, CancellationToken cancellationToken = default)
        {
            Sent.Add(request);
            return Task.CompletedTask;
        }
    }

    [Fact]
    public async Task ResponsesCompleteThePendingRequestsInOrder()
    {
        var dispatcher = new Dispatcher();
        using var controller = new RequestResponsePairController<string, string>(dispatcher, TimeSpan.FromSeconds(10));

        var first = controller.Send("one");
        var second = controller.Send("two");
        // Responses are matched to pending requests oldest first, not by content.
        Assert.True(controller.TryCompleteNext("1"));
        Assert.True(controller.TryCompleteNext("2"));

        Assert.Equal(new[] { "1", "2" }, await Task.WhenAll(first, second));
        // With nothing pending, TryCompleteNext returns false.
        Assert.False(controller.TryCompleteNext("3"));
    }

    [Fact]
    public async Task UnansweredRequestTimesOutAndCancelledOneIsCancelled()
    {
        using var controller = new RequestResponsePairController<string, string>(new Dispatcher(), TimeSpan.FromMilliseconds(50));
        // Nothing answers, so the 50 ms timeout ends the request.
        await Assert.ThrowsAsync<TimeoutException>(() => controller.Send("lost"));

        using var cancellation = new CancellationTokenSource();
        using var future = new FutureResponse<string>(cancellation);
        cancellation.Cancel();
        // Cancelling the source faults Completion, and a late Complete is refused with false.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => future.Completion);
        Assert.False(future.Complete("late"));
    }

    private sealed class Resource : SafeDisposable
    {
        public int Released { get; private set; }
        public void Use() => EnsureUndisposed();
        /// <summary>
        /// Counts releases so the test can show Dispose(bool) runs once.
        /// </summary>
        protected override void Dispose(bool disposing) => Released++;
    }

    [Fact]
    public void SafeDisposableReleasesOnceAndRefusesUseAfterwards()
    {
        var resource = new Resource();
        resource.Use();
        resource.Dispose();
        // The second Dispose is a no-op.
        resource.Dispose();

        Assert.Equal(1, resource.Released);
        Assert.Throws<ObjectDisposedException>(() => resource.Use());
    }
}
