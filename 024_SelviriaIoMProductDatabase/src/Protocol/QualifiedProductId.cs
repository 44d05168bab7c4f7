namespace Selviria.IoM.ProductDatabase.Protocol
{
    /// <summary>
    /// A product id as sent on the bus: the top three bits carry the database number and the lower five
    /// the product within it, e.g. database 1, product 0 is 0x20.
    /// </summary>
    internal readonly record struct QualifiedProductId(byte Value)
    {
        public QualifiedProductId(byte databaseId, byte productId)
            : this((byte)((databaseId << 5) | productId))
        {
        }

        public byte DatabaseId => (byte)(Value >> 5);

        public byte ProductId => (byte)(Value & 0x1F);

        public QualifiedProductId With(byte productId) => new(DatabaseId, productId);

        public static explicit operator byte(QualifiedProductId id) => id.Value;

        public static explicit operator QualifiedProductId(byte value) => new(value);

        public override string ToString() => $"{Value:x2}";
    }
}
