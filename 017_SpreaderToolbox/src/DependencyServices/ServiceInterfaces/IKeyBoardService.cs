/*
 * Declares a single call that closes the on-screen keyboard.
 */
namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IKeyBoardService
    {
        public void CloseKeyBoard();
    }
}
