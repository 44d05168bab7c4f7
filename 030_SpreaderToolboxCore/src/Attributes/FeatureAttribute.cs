namespace SpreaderToolbox.Attributes
{
    using System;
    using SpreaderToolbox.Core.Models.Features;

    /// <summary>
    /// Marks a page with the feature it belongs to; FeatureService gates navigation to it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class FeatureAttribute : Attribute
    {
        public FeatureAttribute(FeatureType featureType)
        {
            FeatureType = featureType;
        }

        public FeatureType FeatureType { get; }
    }
}
