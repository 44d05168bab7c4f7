/*
 * Writes the configured CAN filters into device filter slots through BLE commands. ApplyTo
 * snapshots the configuration and rejects more than twelve entries. It then sends one
 * FilterCommandRequest per entry, in order, into consecutive slots starting at SLOT_03. Each send
 * gets up to three attempts on timeout. Any other failure is wrapped in a FilterException, logged
 * and rethrown, which stops the remaining filters; cancellation passes through unwrapped.
 */
using Zenvabex.Can.Filters;
using Selviria.IoM.AppFramework.BLE.ErrorHandling;
using Selviria.IoM.AppFramework.BLE.Hardware.Driver;
using Selviria.IoM.AppFramework.BLE.Hardware.Spec;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;

namespace Selviria.IoM.AppFramework.BLE.Filters;

public interface IBleFilterController
{
    IFilterConfigurationCollection Configuration { get; }

    Task ApplyTo(IBleCommandController commands, CancellationToken cancellationToken = default);
}

internal sealed class BleFilterController : IBleFilterController, IFilterController
{
    public const FilterSlot FIRST_SLOT = FilterSlot.SLOT_03;
    public const byte SLOT_COUNT = 12;
    private const int MAX_SEND_RETRIES = 3;

    private readonly ILogger<BleFilterController> logger;

    public BleFilterController(IFilterConfigurationCollection configuration, ILoggerFactory loggerFactory)
    {
        Configuration = configuration;
        logger = loggerFactory.CreateLogger(this);
    }

    public IFilterConfigurationCollection Configuration { get; }

    public async Task ApplyTo(IBleCommandController commands, CancellationToken cancellationToken = default)
    {
        // A single snapshot, so the count check and the indexed loop see the same entries.
        IFilterConfiguration[] configuration = Configuration.ToArray();
        if (configuration.Length > SLOT_COUNT)
        {
            throw new ArgumentOutOfRangeException(
                $"Can't add {configuration.Length} filters as it's count is limited to {SLOT_COUNT}");
        }

        for (byte index = 0; index < configuration.Length; index++)
        {
            // The slot value is FIRST_SLOT's byte plus the index. For example, entry 0 goes to
            // SLOT_03 and entry 2 to the value two above it. This needs the FilterSlot values to
            // be consecutive.
            var slot = (FilterSlot) ((byte) FIRST_SLOT + index);
            FilterCommandRequest command = CreateCommand(slot, configuration[index]);
            try
            {
                await SendCommand(commands, command, cancellationToken).ConfigureAwait(false);
                logger.LogTrace($"Applied filter {configuration[index]} at slot {slot}");
            }
            catch (Exception exception)
            {
                logger.LogError(exception, $"Failed to apply filter {configuration[index]} at slot {slot}: {exception.Message}");
                // Filters already sent are not undone, and later entries are not sent.
                throw;
            }
        }
    }

    private static FilterCommandRequest CreateCommand(FilterSlot slot, IFilterConfiguration configuration)
    {
        return new FilterCommandRequest(slot, configuration);
    }

    private static async Task SendCommand(IBleCommandController commands, FilterCommandRequest command,
        CancellationToken cancellationToken)
    {
        try
        {
            var retries = 0;
            // Three attempts in total, with no delay between them; only TimeoutException leads to
            // another try.
            while (retries < MAX_SEND_RETRIES)
            {
                try
                {
                    await commands.Send(command, cancellationToken).ConfigureAwait(false);
                    return;
                }
                catch (TimeoutException)
                {
                }

                retries++;
            }

            // Thrown inside the outer try, so the handler below wraps it in a FilterException with
            // code 1011.
            throw new Exception($"Setting {command.Filter} timed out multiple times");
        }
        catch (OperationCanceledException)
        {
            // Rethrown unwrapped so callers can tell cancellation apart from a filter failure.
            throw;
        }
        catch (Exception exception)
        {
            throw new FilterException($"Failed to apply {command.Filter} to slot {command.Slot}", 1011, exception);
        }
    }
}
