/*
 * Maps the fertilizer name to a fixed-width Latin-1 field of 20 characters. Read prefers the
 * custom name over the plain name, then pads or truncates it. Write decodes the field, strips the
 * trailing padding and merges the result into the fertilizer without replacing a plain name that
 * already starts with it.
 */
using System;
using System.Text;

using SpreaderToolbox.ProductDatabase.CommonTypes;



using Selviria.IoM.ProductDatabase.ObjectModel;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class FertilizerNameProperty : IMappedProperty
{
    private const int FERTILIZER_NAME_LENGTH = 20;

    private const string DEFAULT_FERTILIZER_NAME = "mySpreader";


    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.FERTILIZER_NAME;

    /// <summary>
    /// Null becomes the default name. A 25-character name keeps its first 20 characters, and "Urea"
    /// gains 16 spaces. Latin-1 encodes one byte per character, so the result is 20 bytes.
    /// </summary>
    public static byte[] FertilizerName(string? input)
    {
        input ??= DEFAULT_FERTILIZER_NAME;
        if (input.Length > FERTILIZER_NAME_LENGTH)
        {
            input = input.Substring(0, FERTILIZER_NAME_LENGTH);
        }
        else if (input.Length < FERTILIZER_NAME_LENGTH)
        {
            input = input.PadRight(FERTILIZER_NAME_LENGTH, ' ');
        }
        byte[] result = Latin1Encoding.GetBytes(input);
        return result;
    }

    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        if (!string.IsNullOrEmpty(input.Fertilizer?.customname))
        {
            builder.Add(ProductPropertyKey, FertilizerName(input.Fertilizer?.customname));
        }
        else
        {
            builder.Add(ProductPropertyKey, FertilizerName(input.Fertilizer?.name));
        }
    }


    public void Write(IProductProperty productProperty, MappingInput input)
    {
        string name = Latin1Encoding.GetString(productProperty.Value.ToArray()).TrimEnd(' ');
        input.Fertilizer ??= new() { name = name, customname = name };
        if (string.IsNullOrEmpty(input.Fertilizer.name))
        {
            input.Fertilizer.name = name;
        }
        // A name cut to 20 characters on read is still a prefix of the full stored name, so the
        // full name survives, and customname is only set when the decoded text differs.
        if (!input.Fertilizer.name.StartsWith(name))
        {
            input.Fertilizer.customname = name;
        }
    }


    /// <summary>
    /// Latin-1 keeps the one-byte-per-character width that the padding and truncation rely on.
    /// </summary>
    private static readonly Encoding Latin1Encoding = Encoding.GetEncoding("latin1");
}
