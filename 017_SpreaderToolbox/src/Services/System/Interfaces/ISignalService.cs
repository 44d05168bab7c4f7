/*
 * Triggers vibration plus sound, by default once with a 250 ms delay.
 */
namespace SpreaderToolbox.Services.System.Interfaces
{
    public interface ISignalService
    {
        void DoVibrateAndSoundSignalization(int count = 1, int delayInMs = 250);
    }
}
