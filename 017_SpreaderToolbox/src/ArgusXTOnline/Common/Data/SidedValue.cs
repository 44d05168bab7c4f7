namespace SpreaderToolbox.ArgusXTOnline.Common.Data;

/// <summary>
/// A reading taken once on each side of the spreader.
/// </summary>
public readonly struct SidedValue<T>
{
    public SidedValue(T left, T right)
    {
        Left = left;
        Right = right;
    }

    public T Left { get; }

    public T Right { get; }

    public T this[SpreaderSide side] => side == SpreaderSide.Left ? Left : Right;

    public override string ToString() => $"{Left}/{Right}";
}
