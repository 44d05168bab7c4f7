/*
 * Converts the GetStreugutType classification to a numeric property and back. Read emits 0 for
 * Duenger, 1 for SonderFein and 2 for SonderGrob. Write sets the fields that GetStreugutType
 * inspects. A null fertilizer reads as 0 and is left untouched on write.
 */
using System;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.SelmeRo.CommonTypes.Public.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.ProductDatabase.CommonTypes;

namespace SpreaderToolbox.ProductDatabase.Mappings.Properties;

internal sealed class SonderStreugutProperty : IMappedProperty
{
    internal const string SAATGUT_KEY = "saatgut";
    internal const string SCHNECKKORN_KEY = "schneckenkorn";
    internal const string SONDERGROB_KEY = "sondergrob";

    public ProductPropertyKey ProductPropertyKey => ProductPropertyKeys.SONDER_STREUGUT;

    public void Read(MappingInput input, PropertiesBuilder builder)
    {
        builder.Add(ProductPropertyKey, MapStreugutType(input.Fertilizer), null);
    }

    public void Write(IProductProperty productProperty, MappingInput input)
    {
        var type = BitConverter.ToInt32(productProperty.Value.Span);

        switch (type)
        {
            case 1:
                var streugutType = input.Fertilizer.GetStreugutType();
                // A fertilizer that is already SonderFein keeps its materialType. Otherwise,
                // saatgut yields SonderFein only while calFactor is below 1.3 and kdMittel is
                // below 2.5.
                if (streugutType != StreugutType.SonderFein)
                {
                    // force Saatgut unless the fertilizer already evaluates to it
                    SetMaterialType(SAATGUT_KEY, input.Fertilizer);
                }

                break;

            case 2:
                // The sondergrob text only matters as a non-empty materialType. With massAma
                // forced below 3 (for example, 5 becomes 0), the record classifies as SonderGrob
                // whatever its calFactor.
                SetMaterialType(SONDERGROB_KEY, input.Fertilizer);
                if (input.Fertilizer is {massAma: null or >= 3})
                {
                    // Sondergroß evaluates via massAma < 3
                    input.Fertilizer.massAma = 0;
                }

                break;

            default:
                // Any other code, including 0, clears materialType, so the record reads as Duenger
                // unless its calFactor is 1.3 or more.
                SetMaterialType(string.Empty, input.Fertilizer);
                break;
        }
    }

    private static void SetMaterialType(string materialType, AppFilterElement? appFilterElement)
    {
        if (appFilterElement != null)
        {
            appFilterElement.materialType = materialType;
        }
    }

    private static uint MapStreugutType(AppFilterElement? appFilterElement)
    {
        var type = appFilterElement.GetStreugutType() switch
        {
            StreugutType.SonderFein => 1u,
            StreugutType.SonderGrob => 2u,
            _ => 0u,
        };

        return type;
    }
}
