/*
 * Registers the properties every product carries, whatever the machine, because CanMap accepts any
 * input.
 */
using SpreaderToolbox.ProductDatabase.Mappings.Properties;

#nullable enable

namespace SpreaderToolbox.ProductDatabase.Mappings
{
    internal sealed class CommonMapping : Mapping
    {
        public CommonMapping(PropertiesRegistry registry)
            : base(registry)
        {
        }

        public override bool CanMap(MappingInput input) => true;

        /// <summary>
        /// This mapping runs first in ProductPropertyMapping's list, and the registry keeps the
        /// first mapper per key. A later mapping that adds one of these keys therefore does not
        /// replace it.
        /// </summary>
        public override void Register(MappingInput input)
        {
            Registry
                .Add<FertilizerNameProperty>()
                .Add<CalibrationFactorProperty>()
                .Add<DiscTypeProperty>()
                .Add<WorkingWidthProperty>()
                .Add<NormstreuenDiscspeedProperty>()
                .Add<SonderStreugutProperty>()
                .Add<NormstreuenSwitchoffpointProperty>()
                .Add<NormstreuenSwitchonpointProperty>()
                .Add<VersionProperty>()
                .Add<SpreadsettingIdProperty>()
                .Add<DiaryObjectIdProperty>()
                .Add<ManualsliderpositionApplicationrateProperty>();
        }
    }
}
