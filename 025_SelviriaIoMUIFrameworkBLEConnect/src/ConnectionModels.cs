/*
 * Declares the contracts of a step-based connection flow. Steps can be activated, reset and report
 * state changes. An ordered step collection tracks a current step and can activate the next one or
 * rewind to an earlier one. A public delegate lets the host app check the connection, learn that
 * it was established and show information to the user. Steps may offer a global and a per-step
 * user interaction, each with an Available flag next to Notify, and they ask for re-activation of
 * themselves or another step through IStepActivator.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    internal interface IStep : IDisposable
    {
        event EventHandler<StepStateChangedEventArgs> StateChanged;

        StepState State { get; }

        Task Activate(CancellationToken cancellationToken = default);

        void Reset();
    }

    /// <summary>
    /// Scope qualifies a failure. The steps here fail with APP for local problems, such as no
    /// selected peripheral or an unsuitable BLE environment, and with MACHINE for problems on the
    /// peripheral's side.
    /// </summary>
    internal enum Scope : byte
    {
        GENERIC,
        APP,
        MACHINE,
        ABORTED,
    }

    internal interface ITextProvider
    {
        string StepButtonText(IStep step);
        string NextButtonLabel(IStep step);
        string MessageForStep(IStep step);
    }

    internal interface IStepViewModelMapper
    {
        IEnumerable<StepViewModel> Map(IEnumerable<IStep> steps);
    }

    internal interface IStepCollection : IList<IStep>, IDisposable
    {
        bool IsSuccessful { get; }

        IStep CurrentStep { get; }

        Task ActivateNext(CancellationToken cancellationToken = default);

        Task ResetToAndActivate(IStep step, CancellationToken cancellationToken = default);

        Task ResetToAndActivate<TStep>(CancellationToken cancellationToken = default) where TStep : IStep;

        event EventHandler<StepStateChangedEventArgs> StateChanged;
    }

    public interface IConnectionEstablishmentDelegate
    {
        Task<ConnectionCheckResult> CheckConnection();

        void NotifyConnectionEstablished();
        void DisplayUserInformation(DisplayableUserInformation information);
    }

    public enum DisplayableUserInformation : byte
    {
        ACTIVATE_COUPLING
    }

    internal interface IGlobalUserInteractable
    {
        bool Available { get; }
        void Notify();
    }

    internal interface IStepUserInteractable
    {
        bool Available { get; }
        void Notify();
    }

    internal interface IStepOnAppResumeAware : IStep
    {
        void OnAppResumed();
    }

    internal interface IStepFactory
    {
        IStepCollection Create(
            Context context
        );
    }

    internal interface IStepActivator
    {
        void RequestActivation<TStep>() where TStep : IStep;

        void RequestActivation(IStep step);
    }
}
