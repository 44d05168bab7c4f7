/*
 * Registers the two ArgusXt adjustment properties, but only for ZATS or ZGTS machines whose
 * spreader configuration enables ArgusXt.
 */
using SpreaderToolbox.ProductDatabase.Mappings.Properties;

#nullable enable

namespace SpreaderToolbox.ProductDatabase.Mappings
{
    internal sealed class ArgusXTMapping : Mapping
    {
        public ArgusXTMapping(PropertiesRegistry registry)
            : base(registry)
        {
        }

        /// <summary>
        /// A null spreader or configuration makes the comparison false, so such profiles are
        /// skipped.
        /// </summary>
        public override bool CanMap(MappingInput input) =>
            (input.IsMachine("ZATS") || input.IsMachine("ZGTS"))
                && input.MachineProfile.spreader?.configuration?.argusXt == true;

        public override void Register(MappingInput input)
        {
            Registry
                .Add<ArgusXtThrowingAngleAdjustmentProperty>()
                .Add<ArgusXtDiscSpeedAdjustmentProperty>();
        }
    }
}
