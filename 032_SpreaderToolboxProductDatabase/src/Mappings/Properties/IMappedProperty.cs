/*
 * Declares contracts that bind one ProductPropertyKey to conversion logic. An internal mapping
 * reads input into a PropertiesBuilder and writes an IProductProperty back. Public decoders and
 * encoders convert between raw bytes and a typed value.
 */
using System;
using Selviria.IoM.ProductDatabase.ObjectModel;
using SpreaderToolbox.ProductDatabase.CommonTypes;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties
{
    internal interface IMappedProperty
    {
        ProductPropertyKey ProductPropertyKey { get; }

        void Read(MappingInput input, PropertiesBuilder builder);
        void Write(IProductProperty productProperty, MappingInput input);
    }

    public interface IPropertyDecoder<out T>
    {
        ProductPropertyKey ProductPropertyKey { get; }

        T Decode(ReadOnlyMemory<byte> productProperty);
    }

    public interface IPropertyEncoder<T>
    {
        ProductPropertyKey ProductPropertyKey { get; }

        ReadOnlyMemory<byte> Encode(T value);
    }
}
