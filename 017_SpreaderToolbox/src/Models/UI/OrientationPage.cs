/*
 * Static hub that pushes orientation changes and touch points to subscribers, always with a null
 * sender.
 */
using System;
using Xamarin.Forms;

namespace SpreaderToolbox.Models.UI
{
    public class OrientationPage : ContentPage
    {
        /// <summary>
        /// Shared by all pages. NotifyOrientationChange does not update it.
        /// </summary>
        public static Enum.Orientation pageOrientation;

        public static event EventHandler<Enum.Orientation> orientationHandler;
        public static event EventHandler<Point> touchHandler;

        public static void NotifyOrientationChange(Enum.Orientation orientation)
        {
            orientationHandler?.Invoke(null, orientation);
        }

        public static void NotifyTouch(Point touchPoint)
        {
            touchHandler?.Invoke(null, touchPoint);
        }
    }
}
