/*
 * Hands NewHistoryElementsReceived subscribers the diary a sync ran for and the history elements
 * it found new there; DiaryId reads the id from that diary on every access.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;

namespace SpreaderToolbox.Synchronization;

public sealed class HistoryElementsAddedEventArgs : EventArgs
{
    public Diary Diary { get; }
    public string DiaryId => Diary.id;

    public IReadOnlyList<HistoryElement> HistoryElements { get; }

    public HistoryElementsAddedEventArgs(Diary diary, IReadOnlyList<HistoryElement> historyElements)
    {
        Diary = diary;
        HistoryElements = historyElements;
    }
}
