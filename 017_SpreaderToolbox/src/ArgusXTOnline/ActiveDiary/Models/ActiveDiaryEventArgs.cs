/*
 * Event data with no fields; the shared Instance is reused for every notification.
 */
using System;

namespace SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;

public class ActiveDiaryEventArgs : EventArgs
{
    #region Constructor

    public ActiveDiaryEventArgs()
    {
    }

    #endregion

    #region Properties

    public static ActiveDiaryEventArgs Instance { get; } = new();

    #endregion
}
