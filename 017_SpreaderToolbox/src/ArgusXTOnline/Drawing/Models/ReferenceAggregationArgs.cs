using System;

namespace SpreaderToolbox.ArgusXTOnline.Drawing.Models;

/// <summary>
/// Args for <see cref="ReferenceAggregation"/>.
/// </summary>
public class ReferenceAggregationArgs : EventArgs
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ReferenceAggregationArgs"/> class.
    /// </summary>
    /// <param name="referenceAggregation">The aggregated reference data.</param>
    public ReferenceAggregationArgs(ReferenceAggregation? referenceAggregation)
    {
        // The value may be null. Post treats null as nothing to draw.
        ReferenceAggregation = referenceAggregation;
    }

    /// <summary>
    /// Gets the <see cref="ReferenceAggregation"/>.
    /// </summary>
    public ReferenceAggregation? ReferenceAggregation { get; }
}
