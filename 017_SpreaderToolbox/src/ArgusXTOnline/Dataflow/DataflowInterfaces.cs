namespace SpreaderToolbox.ArgusXTOnline.Dataflow;

/// <summary>
///     A service step of the Dataflow network that turns each input into one output; a null output is
///     not passed on.
/// </summary>
public interface ITransform<TInput, TOutput>
{
    TOutput Transform(TInput input);
}

/// <summary>
///     A service step at the end of the Dataflow network that takes each input.
/// </summary>
public interface ISink<TInput>
{
    void Post(TInput input);
}
