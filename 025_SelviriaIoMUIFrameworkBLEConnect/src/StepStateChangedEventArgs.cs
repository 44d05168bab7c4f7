/*
 * Event data for a step's state change. The old state is captured at construction, while NewState
 * reads the step's current state each time it is read.
 */
using System;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    internal sealed class StepStateChangedEventArgs : EventArgs
    {
        public IStep Step { get; }

        public StepState OldState { get; }

        public StepState NewState => this.Step.State;

        public StepStateChangedEventArgs(IStep step, StepState oldState)
        {
            this.Step = step;
            this.OldState = oldState;
        }
    }
}
