/*
 * Carries the diary object id as ASCII bytes. The class also acts as a public decoder, so the id
 * can be fetched directly through the decoder-based GetProductProperty extension. Read writes a
 * null id as zero bytes, and Decode turns an empty or all-zero value back into null.
 */
using System;
using System.Text;

using SpreaderToolbox.ProductDatabase.CommonTypes;



using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

public sealed class DiaryObjectIdProperty : IMappedProperty, IPropertyDecoder<string?>
{
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.DIARYOBJECT_ID;


    void IMappedProperty.Read(MappingInput input, PropertiesBuilder builder)
        => builder.Add(ProductPropertyKey, Encoding.ASCII.GetBytes(input.Diary.id ?? string.Empty));


    void IMappedProperty.Write(IProductProperty productProperty, MappingInput input)
        => input.Diary.id = Decode(productProperty.Value);


    public string? Decode(ReadOnlyMemory<byte> productProperty)
    {
        if (AllZeros(productProperty))
        {
            return null;
        }
        return Encoding.ASCII.GetString(productProperty.Span);
    }

    /// <summary>
    /// An empty span has no non-zero byte and so counts as all zeros, which lets a null id written
    /// as empty bytes decode back to null.
    /// </summary>
    private static bool AllZeros(ReadOnlyMemory<byte> productProperty)
    {
        var span = productProperty.Span;
        for (int i = 0; i < span.Length; i++)
        {
            if (span[i] != 0x00)
            {
                return false;
            }
        }
        return true;
    }
}
