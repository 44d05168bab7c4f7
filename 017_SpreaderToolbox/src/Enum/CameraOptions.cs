/*
 * Selects the rear or front camera. Rear is value zero and so the default.
 */
namespace SpreaderToolbox.Enum
{
    public enum CameraOptions
    {
        Rear,
        Front
    }
}
