/*
 * Turns license queries into gateway requests and maps the responses to LicenseQueryResult values.
 * RequestLicenses dispatches on the query type to one of two request methods. Each unwraps the
 * gateway envelope, converting success payloads to LicenseInfo objects and gateway errors to
 * LicensingException. NewResult freezes the licenses and derives RevalidateAfter from the latest
 * expiry among active licenses.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Licensing.Models;
using Selviria.IoM.AppFramework.Licensing.Server;
using Selviria.IoM.AppFramework.Licensing.Server.Dto;

namespace Selviria.IoM.AppFramework.Licensing.Sources
{
    internal sealed class RemoteLicenseSource : ILicenseSource
    {
        private readonly IGatewayConnection gatewayConnection;

        public RemoteLicenseSource(IGatewayConnection gatewayConnection) {
            this.gatewayConnection = gatewayConnection;
        }

        /// <summary>
        /// Only the two known query types are supported; any other throws a LicensingException,
        /// which LicensingService may absorb when it holds cached licenses.
        /// </summary>
        public Task<LicenseQueryResult> RequestLicenses(ILicenseQuery query, CancellationToken cancellationToken = default)
            => query switch {
                LicenseByTypeQuery byType => RequestLicenseByType(byType, cancellationToken),
                AllLicensesForMachineQuery allForMachine => RequestAllLicensesForMachine(allForMachine, cancellationToken),
                _ => throw new LicensingException($"Unable to request licenses for unknown query of type {query.GetType().FullName}"),
            };

        /// <summary>
        /// Only the machine number and terminal code specifiers are sent, together with the license
        /// type's name.
        /// </summary>
        private async Task<LicenseQueryResult> RequestLicenseByType(LicenseByTypeQuery query, CancellationToken cancellationToken = default) {
            var request = RequestForLicensable(query.Subject);
            var responseEnvelope = await this.gatewayConnection.GetLicensesByType(query.Type.Name, request, cancellationToken)
                .ConfigureAwait(false);

            // The error branch throws from inside Unwrap, so the method never returns a result for
            // a gateway error.
            return responseEnvelope.Unwrap<LicenseQueryResult>(
                value => {
                    // The lazy Select is materialized once by NewResult, so the mapping runs a
                    // single time.
                    var licenses = value.Select(response => LicenseFromResponse(query.Type, response));
                    return NewResult(query, licenses);
                },
                error => throw GatewayException(error)
            );
        }

        private async Task<LicenseQueryResult> RequestAllLicensesForMachine(AllLicensesForMachineQuery query, CancellationToken cancellationToken = default) {
            // Only the machine number of the subject is sent for this query.
            var request = new AllLicensesForMachineRequest(query.Subject.MachineNumber);
            var responseEnvelope = await this.gatewayConnection.GetAllLicensesForMachine(request, cancellationToken)
                .ConfigureAwait(false);

            // Unlike the by-type path, the error's exception is attached as the inner exception.
            return responseEnvelope.Unwrap<LicenseQueryResult>(
                value => {
                    var licenses = value.Select(LicenseFromResponse);
                    return NewResult(query, licenses);
                },
                error => throw GatewayException(error, error.Exception)
            );
        }

        /// <summary>
        /// Example: active licenses expiring in 2 and 30 days give the 30-day expiry. With no
        /// active license having an expiry, the current time from DateTimeOffset.UtcNow is returned
        /// rather than from a time source.
        /// </summary>
        private static DateTimeOffset DetermineRevalidateAfter(IEnumerable<LicenseInfo> licenses) {
            var activeWithExpiry = licenses.Where(l => l.State == LicenseState.ACTIVE && l.Expires != null).ToArray();
            if (activeWithExpiry.Length == 0)
                return DateTimeOffset.UtcNow;
            return activeWithExpiry.Max(l => l.Expires.Value);
        }

        /// <summary>
        /// The message combines the gateway's message and status, and the status is also passed to
        /// the exception.
        /// </summary>
        private static LicensingException GatewayException(GatewayError error, Exception innerException = null) {
            var message = $"The license gateway returned an error: {error.Message} ({error.Status})";
            if (innerException != null) {
                return new LicensingException(
                    message,
                    innerException,
                    error.Status
                );
            }
            return new LicensingException(
                message,
                error.Status
            );
        }

        /// <summary>
        /// TryGetValue leaves a missing specifier at its default value, which is then sent as is.
        /// </summary>
        private static LicenseByTypeRequest RequestForLicensable(ILicensable licensable) {
            licensable.Specifiers.TryGetValue(LicenseSpecifier.MACHINE_NUMBER, out var machineNumber);
            licensable.Specifiers.TryGetValue(LicenseSpecifier.TERMINAL_CODE, out var terminalCode);

            return new LicenseByTypeRequest(machineNumber, terminalCode);
        }

        private static LicenseQueryResult NewResult(ILicenseQuery query, IEnumerable<LicenseInfo> licensesEnumerable) {
            // Materializing first means the expiry scan and the returned result see the same
            // licenses.
            var licenses = licensesEnumerable.ToImmutableList();
            var revalidateAfter = DetermineRevalidateAfter(licenses);

            return new LicenseQueryResult(query, licenses, revalidateAfter);
        }

        private static LicenseInfo LicenseFromResponse(LicenseForMachineResponse response) {
            var attributes = response.Attributes;
            var expires = attributes.Expires;
            var state = StatusToState(attributes.Status);

            // The response type is cast directly to LicenseType.
            return new LicenseInfo(response.Id, (LicenseType)response.Type, state, expires);
        }

        private static LicenseInfo LicenseFromResponse(LicenseType type, LicenseStatusResponse response) {
            var expires = response.Expires;
            var state = StatusToState(response.Status);

            // By-type responses carry no identifier, so the id is null and the type comes from the
            // query.
            return new LicenseInfo(id: null, type, state, expires);
        }

        /// <summary>
        /// Matching is exact and case-sensitive; any other status, including null, becomes INVALID.
        /// </summary>
        private static LicenseState StatusToState(string status) => status switch {
            "active" => LicenseState.ACTIVE,
            "deactivated" => LicenseState.DEACTIVATED,
            _ => LicenseState.INVALID,
        };
    }
}
