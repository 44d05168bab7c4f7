/*
 * Holds an immutable snapshot of online monitoring: the connection state, whether monitoring is
 * active, spread quality, machine mode, three normalized monitoring vectors, two optional
 * timestamps and a test recommendation flag. The constructor sets all ten properties once, and
 * equality, hashing and the operators all work over those same ten values, so two snapshots built
 * from equal inputs compare equal and hash alike.
 */
using System;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
namespace SpreaderToolbox.ArgusXTOnline.Monitoring.Models;

public readonly struct OnlineMonitoringStatus : IEquatable<OnlineMonitoringStatus>
{
    /// <summary>
    /// The current state of the connection.
    /// </summary>
    public OnlineMonitoringConnectionState ConnectionState { get; }

    /// <summary>
    /// Defines whether the monitoring is active or not.
    /// </summary>
    public bool IsMonitoringActive { get; }

    /// <summary>
    /// The value which we want to check. Could be set to failure or anomaly value.
    /// </summary>
    public AnomalyValue SpreadQuality { get; }

    /// <summary>
    /// Defines the working  mode of the sprayer.
    /// </summary>
    public MachineWorkingMode MachineMode { get; }

    public MonitoringVector<Normalized> TramLinePairAverage { get; }

    public MonitoringVector<Normalized> PT1Value { get; }

    /// <summary>
    /// The valid range for anomaly detection.
    /// </summary>
    public MonitoringVector<Normalized> SpreadingTableAnomalyDetectionReference { get; }
    public DateTimeOffset? LastMobileTest { get; }
    public DateTimeOffset? LastAnomalyDetected { get; }

    public bool RecommendSpreadQualityTest { get; }

    /// <summary>
    /// Copies each argument straight into its property with no checks, so a null timestamp passed
    /// here stays null.
    /// </summary>
    public OnlineMonitoringStatus(OnlineMonitoringConnectionState connectionState, bool isMonitoringActive, AnomalyValue spreadQuality, MachineWorkingMode machineMode, MonitoringVector<Normalized> tramLinePairAverage, MonitoringVector<Normalized> pt1Value, MonitoringVector<Normalized> spreadingTableAnomalyDetectionReference, DateTimeOffset? lastMobileTest, DateTimeOffset? lastAnomalyDetected,bool recommendSpreadQualityTest)
    {
        ConnectionState = connectionState;
        IsMonitoringActive = isMonitoringActive;
        SpreadQuality = spreadQuality;
        MachineMode = machineMode;
        TramLinePairAverage = tramLinePairAverage;
        PT1Value = pt1Value;
        SpreadingTableAnomalyDetectionReference = spreadingTableAnomalyDetectionReference;
        LastMobileTest = lastMobileTest;
        LastAnomalyDetected = lastAnomalyDetected;
        RecommendSpreadQualityTest = recommendSpreadQualityTest;
    }

    public bool Equals(OnlineMonitoringStatus other)
    {
        // Both nullable timestamp comparisons treat two nulls as equal and a null against a value
        // as unequal, so the two styles used below give the same result.
        return ConnectionState == other.ConnectionState
               && IsMonitoringActive == other.IsMonitoringActive
               && SpreadQuality == other.SpreadQuality
               && MachineMode == other.MachineMode
               && TramLinePairAverage.Equals(other.TramLinePairAverage)
               && PT1Value.Equals(other.PT1Value)
               && SpreadingTableAnomalyDetectionReference.Equals(other.SpreadingTableAnomalyDetectionReference)
               && Nullable.Equals(LastMobileTest, other.LastMobileTest)
               && LastAnomalyDetected.Equals(other.LastAnomalyDetected)
               && RecommendSpreadQualityTest == other.RecommendSpreadQualityTest;
    }

    public override bool Equals(object? obj)
    {
        // A null, or a boxed value of any other type, returns false instead of throwing.
        return obj is OnlineMonitoringStatus other && Equals(other);
    }

    public override int GetHashCode()
    {
        // System.HashCode seeds its results per process, so these hashes must not be stored or
        // compared across runs.
        var hashCode = new HashCode();
        hashCode.Add(ConnectionState);
        hashCode.Add(IsMonitoringActive);
        // Only the converted integers are hashed, so values that compare equal in Equals must
        // convert to the same integer to keep hashing consistent with equality.
        hashCode.Add((int)SpreadQuality);
        hashCode.Add((int)MachineMode);
        hashCode.Add(TramLinePairAverage);
        hashCode.Add(PT1Value);
        hashCode.Add(SpreadingTableAnomalyDetectionReference);
        hashCode.Add(LastMobileTest);
        hashCode.Add(LastAnomalyDetected);
        hashCode.Add(RecommendSpreadQualityTest);
        return hashCode.ToHashCode();
    }

    public static bool operator ==(OnlineMonitoringStatus left, OnlineMonitoringStatus right)
    {
        // Delegates to the typed Equals, so both operators follow the same ten-property comparison
        // without boxing.
        return left.Equals(right);
    }

    public static bool operator !=(OnlineMonitoringStatus left, OnlineMonitoringStatus right)
    {
        return !left.Equals(right);
    }
}
