/*
 * Base for pages that work on one machine profile while holding a lock on it. On first navigation
 * it loads the profile whose id PropertyService.LoadProfiles returns, then acquires the lock for
 * that profile's content group through LockManager, then hands the profile to the subclass through
 * OnProfileAcquired. Faults in this chain are sent as crash reports. One CancellationTokenSource
 * is shared by all lock attempts, and replacing it cancels any attempt still running. Removal from
 * the view stack sets a flag, cancels pending attempts and disposes the held lock.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Prism.Services;
using System;
using System.Threading;
using System.Threading.Tasks;
using SpreaderToolbox.Core.Interfaces;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Synchronization.Locking;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.ViewModels
{
    public abstract class BaseMachineProfileLockViewModel : BaseViewModel
    {
        /// <summary>
        /// Replaced on each lock attempt and on removal. Its token tells an Acquire call that is
        /// still running whether its result is still wanted.
        /// </summary>
        private CancellationTokenSource acquireLockCancellationTokenSource = new CancellationTokenSource();
        private IDisposable? profileLock;
        /// <summary>
        /// Volatile because it is written on removal and read in AcquireProfileLock, which can run
        /// after a ConfigureAwait(false) continuation off the UI thread.
        /// </summary>
        private volatile bool isRemovedFromViewStack;
        private bool isLoading = true;
        protected MachineProfile? CurrentMachineProfile { get; private set; }

        protected IMachineProfileRepository MachineProfileRepository { get; }
        protected IPropertyService PropertyService { get; }
        protected ILockManager LockManager { get; }
        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        protected BaseMachineProfileLockViewModel(
            IPageDialogService pageDialogService,
            INavigationStackService navigationStackService,
            IMachineProfileRepository machineProfileRepository,
            IPropertyService propertyService,
            ILockManager lockManager,
            IReportService reportService
        ) : base(pageDialogService, navigationStackService, reportService)
        {
            MachineProfileRepository = machineProfileRepository;
            PropertyService = propertyService;
            LockManager = lockManager;
        }


        /// <summary>
        /// Reports each inner exception of the faulted task and marks it handled, so nothing is
        /// rethrown.
        /// </summary>
        protected virtual void HandleTaskException(Task task) =>
            task.Exception?.Handle(
                exception =>
                {
                    ReportService.SendCrashReport(exception);
                    return true;
                }
            );

        /// <summary>
        /// Cancels the current source and installs a new one. The returned token belongs to the
        /// caller, and the next call cancels it.
        /// </summary>
        private CancellationToken CancelAcquireLock()
        {
            if (acquireLockCancellationTokenSource.Token.CanBeCanceled)
            {
                acquireLockCancellationTokenSource.Cancel();
            }

            acquireLockCancellationTokenSource = new CancellationTokenSource();
            return acquireLockCancellationTokenSource.Token;
        }

        public override void OnNavigatedTo(Prism.Navigation.INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            LoadCurrentProfile()
                .ContinueWith(HandleTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private async Task LoadCurrentProfile()
        {
            try
            {
                // Once a profile is loaded, later navigations back to the page return here without
                // reloading or re-acquiring the lock. AcquireProfileLock is protected so
                // subclasses can regain a lock they released.
                if (CurrentMachineProfile != null)
                {
                    return;
                }

                IsLoading = true;
                CurrentMachineProfile = await MachineProfileRepository
                                             .GetOneById(PropertyService.LoadProfiles())
                                             .ConfigureAwait(false);



                await AcquireProfileLock();
                // Runs whether or not AcquireProfileLock stored a lock, for example after removal
                // or cancellation.
                await OnProfileAcquired(CurrentMachineProfile!).ConfigureAwait(false);
            }
            finally
            {
                IsLoading = false;
            }
        }

        protected async Task AcquireProfileLock()
        {
            try
            {
                if (profileLock == null)
                {
                    var cancellationToken = CancelAcquireLock();
                    if (isRemovedFromViewStack)
                    {
                        return;
                    }

                    var l = await LockManager
                                 .Acquire(
                                     ContentGroup.GetMachineProfile(CurrentMachineProfile!.id),
                                     cancellationToken
                                 )
                                 .ConfigureAwait(false);

                    // Removal or another attempt cancelled this token while Acquire was finishing,
                    // so the lock just obtained is disposed instead of stored.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        l.Dispose();
                        return;
                    }
                    profileLock = l;
                }
            }
            catch (OperationCanceledException)
            {
                // really do nothing
            }
        }

        protected void ReleaseProfileLock()
        {
            profileLock?.Dispose();
            profileLock = null;
        }

        public override void OnRemovedFromViewStack()
        {
            base.OnRemovedFromViewStack();

            // Set before cancelling, so an attempt that starts afterwards returns without calling
            // Acquire.
            isRemovedFromViewStack = true;
            CancelAcquireLock();
            ReleaseProfileLock();
        }

        protected abstract Task OnProfileAcquired(MachineProfile profile);
    }
}
