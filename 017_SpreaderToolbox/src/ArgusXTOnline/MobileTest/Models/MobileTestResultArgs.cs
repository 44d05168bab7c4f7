/*
 * Bundles what a mobile-test result carries downstream: the test event arguments, the spread
 * quality reference it was matched with, and a lookup of telemetry values.
 */
using System;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using SpreaderToolbox.Models.EventArguments;
using SpreaderToolbox.Models.Intern.ArgusXt;

namespace SpreaderToolbox.ArgusXTOnline.MobileTest.Models
{
    public sealed class MobileTestResultArgs : EventArgs
    {
        /// <summary>
        /// Shared placeholder built from default-constructed parts and a lookup that holds no
        /// values, for places that need a non-null result.
        /// </summary>
        public static MobileTestResultArgs Empty { get; } =
            new MobileTestResultArgs(new MobileTestEventArgs(), new SpreadQualityReference(), new EmptyValueLookup());

        public MobileTestEventArgs Args { get; }

        public SpreadQualityReference QualityReference { get; }

        public IValueLookup Values { get; }

        public MobileTestResultArgs(MobileTestEventArgs args, SpreadQualityReference qualityReference, IValueLookup values)
        {
            Args = args;
            QualityReference = qualityReference;
            Values = values;
        }

        /// <summary>
        /// Lookup with no signals: Has answers false and Get returns null for every descriptor, so
        /// readers of Empty.Values must handle null.
        /// </summary>
        sealed class EmptyValueLookup : IValueLookup
        {
            public ISignalValue<T> Get<T>(IDescriptor<T> descriptor) where T : struct
                => null;

            public bool Has(IDescriptor descriptor)
                => false;
        }
    }
}
