using Xamarin.CommunityToolkit.Helpers;

namespace Xamarin.CommunityToolkit.Initializer
{
    /// <summary>
    /// Class for calling the Init method of the Xamarin Community toolkit,
    /// which is "internal" in a the namespace of a different assembly.
    /// </summary>
    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            // The call is resolved against the toolkit's namespace, which this class sits in on
            // purpose; moving it to another namespace would stop it compiling.
            XCT.Init();
        }
    }
}
