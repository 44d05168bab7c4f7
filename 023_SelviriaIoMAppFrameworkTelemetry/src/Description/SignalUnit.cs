namespace Selviria.IoM.AppFramework.Telemetry.Core.Description
{
    /// <summary>
    /// The unit a signal's value is given in, by its label, such as "m/s".
    /// </summary>
    public sealed class SignalUnit
    {
        public SignalUnit(string label)
        {
            Label = label;
        }

        public string Label { get; }

        public override string ToString() => Label;
    }
}
