namespace Selviria.IoM.AppFramework.Authentication
{
    /// <summary>
    /// Converts one shape of an object into another.
    /// </summary>
    public interface IMapper<in TIn, out TOut>
    {
        TOut Map(TIn input);
    }
}
