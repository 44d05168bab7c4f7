using System;

namespace Selviria.IoM.AppFramework.Core.ServiceDiscovery
{
    /// <summary>
    /// Names a service whose URL can be discovered; equal names are the same service.
    /// </summary>
    public readonly struct ServiceIdentifier : IEquatable<ServiceIdentifier>
    {
        public ServiceIdentifier(string name) => Name = name ?? throw new ArgumentNullException(nameof(name));

        public string Name { get; }

        /// <summary>
        /// Ordinal, so names that differ only in case are different services. Two default
        /// instances, both with a null Name, are equal.
        /// </summary>
        public bool Equals(ServiceIdentifier other) => string.Equals(Name, other.Name, StringComparison.Ordinal);

        public override bool Equals(object? obj) => obj is ServiceIdentifier other && Equals(other);

        /// <summary>
        /// default(ServiceIdentifier) bypasses the constructor and has a null Name, which hashes to
        /// 0.
        /// </summary>
        public override int GetHashCode() => Name?.GetHashCode() ?? 0;

        public override string ToString() => Name;

        public static bool operator ==(ServiceIdentifier left, ServiceIdentifier right) => left.Equals(right);

        public static bool operator !=(ServiceIdentifier left, ServiceIdentifier right) => !left.Equals(right);
    }

    public static class ServiceIdentifierConstants
    {
        public static readonly ServiceIdentifier AccountRegistrationServiceIdentifier = new("AccountRegistration");
        public static readonly ServiceIdentifier AccountRecoveryServiceIdentifier = new("AccountRecovery");
        public static readonly ServiceIdentifier ChangeUserDataServiceIdentifier = new("ChangeUserData");
        public static readonly ServiceIdentifier LicensesManagementServiceIdentifier = new("LicensesManagement");
    }
}
