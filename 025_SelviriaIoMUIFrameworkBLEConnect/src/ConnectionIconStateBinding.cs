/*
 * Turns a step's state into the pair of connection icons shown on either side. Left stands for the
 * APP scope and Right for the MACHINE scope, and only the side whose scope matches the state's
 * scope changes.
 */
namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    internal sealed class ConnectionIconStateBinding
    {
        public IConnectionState Left { get; }

        public IConnectionState Right { get; }

        public ConnectionIconStateBinding()
        {
            this.Left = ConnectionState.None;
            this.Right = ConnectionState.None;
        }

        public ConnectionIconStateBinding(IStep step) :
            this(step.State)
        { }

        /// <summary>
        /// Only Successful and Failed change an icon; any other state keeps None on both sides, set
        /// by the chained constructor. Example: Failed with Scope.MACHINE gives Left None and Right
        /// Error.
        /// </summary>
        public ConnectionIconStateBinding(StepState state) :
            this()
        {
            if (state == StepState.Successful)
            {
                this.Left = MatchScope(state, Scope.APP, ConnectionState.Success);
                this.Right = MatchScope(state, Scope.MACHINE, ConnectionState.Success);
            }
            else if (state == StepState.Failed)
            {
                this.Left = MatchScope(state, Scope.APP, ConnectionState.Error);
                this.Right = MatchScope(state, Scope.MACHINE, ConnectionState.Error);
            }
        }

        private static IConnectionState MatchScope(StepState state, Scope expectScope, IConnectionState connectionStateIfExpected)
        {
            if (state.Scope != expectScope)
            {
                return ConnectionState.None;
            }
            return connectionStateIfExpected;
        }
    }
}
