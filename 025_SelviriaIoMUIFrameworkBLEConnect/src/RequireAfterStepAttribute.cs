/*
 * Marks a step class as needing to come after a given step type, and a class may carry several of
 * these.
 */
using System;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    internal sealed class RequireAfterStepAttribute : Attribute
    {
        public Type RequiredStepType { get; }

        public RequireAfterStepAttribute(Type requiredStepType)
        {
            this.RequiredStepType = requiredStepType;
        }

        public override string ToString()
        {
            return $"Requires to be after step {this.RequiredStepType.Name}";
        }

        public bool IsFulfilledBy(IStep step)
        {
            // A step passes if it is an instance of the required type or of a type derived from
            // it; null never passes.
            return this.RequiredStepType.IsInstanceOfType(step);
        }
    }
}
