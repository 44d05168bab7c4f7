/*
 * Relays the global state service's ActiveDiaryChanged event as this object's Received event,
 * passing the shared empty ActiveDiaryEventArgs instance each time. The constructor subscribes and
 * Dispose removes the subscription, so forwarding continues until the proxy is disposed.
 */
using System;
using Selviria.IoM.AppFramework.Core;
using SpreaderToolbox.ArgusXTOnline.ActiveDiary.Models;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;

namespace SpreaderToolbox.ArgusXTOnline.ActiveDiary.Services;

public class ActiveDiaryEventProxy : SafeDisposable, IActiveDiaryReceiver
{
    #region Fields

    private readonly IGlobalStateService _globalStateService;

    #endregion

    #region Constructor

    public ActiveDiaryEventProxy(
        IGlobalStateService globalStateService)
    {
        _globalStateService = globalStateService;
        _globalStateService.ActiveDiaryChanged += OnActiveDiaryChanged;
    }

    #endregion

    #region Events

    public event EventHandler<ActiveDiaryEventArgs> Received;

    #endregion
    
    #region Methods

    private void OnActiveDiaryChanged(object sender, EventArgs e)
    {
        // The original sender and event data are dropped, so subscribers see this proxy as the
        // sender.
        Received?.Invoke(this, ActiveDiaryEventArgs.Instance);
    }

    protected override void Dispose(bool disposing)
    {
        _globalStateService.ActiveDiaryChanged -= OnActiveDiaryChanged;
    }

    #endregion
}
