using Selviria.IoM.AppFramework.Core.InterfaceTemplates;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;

namespace SpreaderToolbox.ArgusXTOnline.ActiveDiary.Services;

/// <summary>
/// Raised when another diary becomes the active one.
/// </summary>
public interface IActiveDiaryReceiver : IReceiver<ActiveDiaryEventArgs>
{
}
