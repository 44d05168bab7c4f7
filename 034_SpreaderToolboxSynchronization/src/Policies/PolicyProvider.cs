/*
 * Builds a Polly registry of four named async policies, looked up by key elsewhere. Both
 * synchronization policies retry on ApiException or ProcessingException with exponential waits.
 * The initial one never gives up, while the updating one stops after RETRY_ATTEMPTS retries and
 * rethrows. The daily check policy runs the call once with no retry, and the diary index policy
 * retries only timeouts. Each retry is logged through the Polly context.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Registry;
using Refit;
using SpreaderToolbox.Synchronization.Processing;

namespace SpreaderToolbox.Synchronization.Policies
{
    public static class PolicyProvider
    {
        /// <summary>
        /// Retry count for the two bounded policies; the initial synchronization policy ignores it.
        /// </summary>
        private const int RETRY_ATTEMPTS = 3;

        public static IReadOnlyPolicyRegistry<string> CreateRegistry()
        {
            return new PolicyRegistry
            {
                // Looser corridor/more retries for the initial synchronizations
                { "SYNCHRONIZATION_INITIAL", Policy
                    .Handle<ApiException>()
                    .Or<ProcessingException>()
                    .WaitAndRetryForeverAsync((attempt, _) => ExponentialBackoff(attempt),
                        (exception, attempt, _, context) => LogAttempt(exception, attempt, context)) },
                // Tighter corridor/less retries for the synchronizations initiated by data updates
                { "SYNCHRONIZATION_UPDATING", Policy
                    .Handle<ApiException>()
                    .Or<ProcessingException>()
                    .WaitAndRetryAsync(ExponentialBackoffs(RETRY_ATTEMPTS),
                        (exception, _, attempt, context) => LogAttempt(exception, attempt, context)) },
                { "DAILYCHECK_SYNCHRONIZATION", Policy.NoOpAsync() },
                // The diary index (SpreaderToolbox.Synchronization.Entities.Diaries) reads the machine's
                // product database through this one; a read that timed out is asked again
                { "DiaryIndex", Policy
                    .Handle<TimeoutException>()
                    .WaitAndRetryAsync(ExponentialBackoffs(RETRY_ATTEMPTS),
                        (exception, _, attempt, context) => LogAttempt(exception, attempt, context)) }
            };
        }

        private static void LogAttempt(Exception exception, int attempt, Context context)
        {
            // The message names the policy key and operation key, so the log shows which
            // registered policy and which call are retrying.
            context.TryLog(logger =>
                logger.LogDebug($"Retrying {context.PolicyKey} {context.OperationKey} (attempt {attempt}) after exception {exception.Message}"));
        }

        /// <summary>
        /// Waits 2^retryAttempt seconds. Polly counts forever-retries from 1, so the initial policy
        /// waits 2, 4, 8 seconds and so on, without an upper limit.
        /// </summary>
        private static TimeSpan ExponentialBackoff(int retryAttempt) => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt));
        /// <summary>
        /// Counts from 0, so with RETRY_ATTEMPTS = 3 the waits are 1, 2 and 4 seconds, giving three
        /// retries in total.
        /// </summary>
        private static IEnumerable<TimeSpan> ExponentialBackoffs(int attempts)
        {
            for (var attempt = 0; attempt < attempts; attempt++)
                yield return ExponentialBackoff(attempt);
        }
    }
}
