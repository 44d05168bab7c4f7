/*
 * Generic key-value pair with public setters that implements IModify. NewWith returns a new pair
 * with the same key and the given value, and leaves this pair unchanged.
 */
namespace Selviria.SelmeRo.CommonTypes.Public.Calculation
{
    public class CustomKeyValuePair<T1, T2> : IModify<T1,T2>
    {
        public IModify<T1, T2> NewWith(T2 value1)
        {
            return new CustomKeyValuePair<T1, T2>(key, value1);
        }
        public CustomKeyValuePair(T1 key, T2 value)
        {
            this.key = key;
            this.value = value;
        }

        public T1 key { get; set; }

        public T2 value { get; set; }
    }
}
