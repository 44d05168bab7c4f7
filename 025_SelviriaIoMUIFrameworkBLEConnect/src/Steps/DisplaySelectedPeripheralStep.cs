/*
 * Copies the selected peripheral's name into PeripheralName for display, and fails synchronously
 * when no peripheral has been chosen.
 */
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment.Steps
{
    internal sealed class DisplaySelectedPeripheralStep : Step
    {
        private readonly Context context;

        public DisplaySelectedPeripheralStep(Context context, ILoggerFactory loggerFactory) : base(loggerFactory)
        {
            this.context = context;
        }

        protected override Task<StepState> DoActivate(CancellationToken cancellationToken = default)
        {
            if (context.SelectedPeripheral == null)
            {
                return Task.FromResult(StepState.Failed);
            }

            PeripheralName = context.SelectedPeripheral.Name;


            return Task.FromResult(StepState.Successful);
        }

        /// <summary>
        /// Stays empty until an activation succeeds. A later failed activation leaves the previous
        /// name in place.
        /// </summary>
        public string PeripheralName { get; private set; } = string.Empty;
    }
}
