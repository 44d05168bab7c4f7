/*
 * Carries the diary version as a product property. Encode and Decode convert between Diary or
 * DiaryVersion and raw bytes through DiaryVersion, and the explicit IMappedProperty members reuse
 * them to read from and write into input.Diary.
 */
using System;
using System.Collections.Immutable;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Models;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

public sealed class VersionProperty
    : IMappedProperty, IPropertyDecoder<DiaryVersion>, IPropertyEncoder<Diary>
{
    /// <inheritdoc />
    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.VERSION;

    /// <inheritdoc />
    void IMappedProperty.Read(MappingInput input, PropertiesBuilder builder)
    {
        builder.Add(ProductPropertyKey, Encode(input.Diary));
    }

    /// <inheritdoc />
    void IMappedProperty.Write(IProductProperty productProperty, MappingInput input)
    {
        input.Diary.diaryVersion = (ulong)Decode(productProperty.Value);
    }

    public DiaryVersion Decode(ReadOnlyMemory<byte> productProperty) =>
        DiaryVersion.FromProductProperty(productProperty.Span);

    public ReadOnlyMemory<byte> Encode(Diary value)
    {
        // A null or zero diaryVersion is encoded from a parameterless DiaryVersion rather than
        // from the stored number.
        var diaryVersion = value.diaryVersion is > 0 ? new DiaryVersion(value.diaryVersion.Value) : new DiaryVersion();
        return diaryVersion.ToProductProperty();
    }
}
