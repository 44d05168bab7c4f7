/*
 * Three screen orientations plus None. Portait is value zero and so the default.
 */
using System;

namespace SpreaderToolbox.Enum
{
    public enum Orientation
    {
        Portait,
        LandscapeLeft,
        LandscapeRight,
        None
    }
}
