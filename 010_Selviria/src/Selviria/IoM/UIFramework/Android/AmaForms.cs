/*
 * Gives the app one entry point for Xamarin.Forms startup.
 */
using System.Reflection;
using Android.Content;
using Android.OS;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.Android
{

     public static class AmaForms
    {
        /// <summary>
        /// Each Init overload passes its arguments unchanged to the matching Forms.Init overload.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Xamarin.Forms.Forms.Init(activity, bundle);
        }

        public static void Init(Context activity, Bundle bundle, Assembly resourceAssembly)
        {
            Xamarin.Forms.Forms.Init(activity, bundle, resourceAssembly);
        }

        public static void Init(InitializationOptions options)
        {
            Xamarin.Forms.Forms.Init(options);
        }
    }
}
