/*
 * Key-value pair contract whose NewWith returns a new pair that keeps the key.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Calculation
{
    public interface IModify<T1, T2>
    {
        IModify<T1, T2> NewWith(T2 value);
        T1 key { get; }
        T2 value { get; }
    }
}
