/*
 * A policy that is switched on with Activate and off with Deactivate.
 */
namespace Selviria.IoM.AppFramework.Telemetry.Core.Policies
{
    internal interface ITelemetryPolicy
    {
        void Activate();
        void Deactivate();
    }
}
