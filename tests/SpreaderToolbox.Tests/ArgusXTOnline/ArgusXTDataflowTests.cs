using Selviria.IoM.AppFramework.Core.Logging;
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.ArgusXTOnline.Communication.Services;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Models;
using SpreaderToolbox.ArgusXTOnline.ModeEvaluation.Services;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.Models.Intern.ArgusXt;
using SpreaderToolbox.Resx;
using static SpreaderToolbox.Tests.ArgusXTOnline.ArgusXTTestBed;

namespace SpreaderToolbox.Tests.ArgusXTOnline;

public class ArgusXTDataflowTests
{
    /// <summary>
    /// A diary with two tram lines far from its good reference, and a newer poor reference within
    /// the reference radius: the lanes driven next deviate from the PT1 filter and meet a poor
    /// reference.
    /// </summary>
    private static ArgusXTTestBed Field()
    {
        var bed = new ArgusXTTestBed(diary =>
        {
            // The seed starts an hour back so every entry lies in the past and the poor reference,
            // created after both tram lines, is the newest one.
            var start = DateTime.Now.AddHours(-1);
            diary.AddReference(1, 1, DistributionQuality.Good, start);
            diary.AddTramLine(30, 60, start.AddMinutes(5));
            diary.AddTramLine(31, 62, start.AddMinutes(10));
            diary.AddReference(30, 60, DistributionQuality.Poor, start.AddMinutes(15));
        });
        // The widest reference radius: every reference of the diary is near the lanes.
        bed.Monitoring.UpdateSettings(OnlineMonitoringSettings.Default.With(
            radiusEvaluationReferences: ArgusXTSettings.RadiusEvaluationReferences.MaxValue));
        return bed;
    }

    /// <summary>
    /// Opens the shutters long enough to be taken as SPREADING, then closes them so the mode turns
    /// to HEADLAND and the lane is closed into a tram line.
    /// </summary>
    private static void DriveTramLine(ArgusXTTestBed bed, int spreadingSamples = 20)
    {
        for (var i = 0; i < spreadingSamples; i++)
            bed.Sample(speed: 3f, discSpeed: 700, shutter: 50);
        // The run must be SPREADING before the shutters close, or the closing samples end no
        // spreading run.
        Assert.Equal(MachineWorkingMode.SPREADING, bed.Resolve<IMachineModeService>().Current);
        for (var i = 0; i < 3; i++)
            bed.Sample(speed: 3f, discSpeed: 700, shutter: 0);
        // The mode follows the samples through the dataflow, so the change is polled rather than
        // read at once.
        Eventually(() => bed.Resolve<IMachineModeService>().Current == MachineWorkingMode.HEADLAND);
    }

    [Fact]
    public void Signals_yield_samples_modes_tram_lines_and_an_alarm_once_two_lanes_deviate()
    {
        var bed = Field();
        // Counted after the seed, so it already holds the two seeded tram lines and the new ones
        // are measured against it.
        var tramLines = bed.Diary.GetCountOfMonitoringValues();

        DriveTramLine(bed);
        Eventually(() => bed.Diary.GetCountOfMonitoringValues() == tramLines + 1);
        var lane = bed.Resolve<ITramLineReferenceAnomalyDetectionService>();
        // A first deviating lane is only TEMPORARY and shows no dialog yet.
        Eventually(() => lane.CurrentAnomaly == AnomalyValue.TEMPORARY);
        Assert.Empty(bed.Dialogs.Shown);

        DriveTramLine(bed);
        // The second deviating lane makes the anomaly PERMANENT and raises one hard alarm with one
        // dialog.
        Eventually(() => bed.Dialogs.Shown.Count == 1);
        Assert.Equal(AppResources.ArgusXTonlineAnomalyInSpreadPattern, bed.Dialogs.Shown[0]);
        Assert.Equal(AnomalyValue.PERMANENT, lane.CurrentAnomaly);
        Assert.Equal(AlarmMessageValue.ANOMALY_IN_SPREADPATTERN, bed.Resolve<IOverallAnomalyService>().CurrentAlarm.Message);
        Assert.NotNull(bed.Resolve<IOverallAnomalyService>().LastHardAlarmAt);
    }

    [Fact]
    public void A_spreading_run_shorter_than_its_trimmed_ends_makes_no_tram_line()
    {
        var bed = Field();
        var tramLines = bed.Diary.GetCountOfMonitoringValues();

        DriveTramLine(bed, spreadingSamples: 14);
        DriveTramLine(bed, spreadingSamples: 15);

        // 14 samples less 5 at each end leave 4, too few; 15 leave 5, one tram line.
        Eventually(() => bed.Diary.GetCountOfMonitoringValues() > tramLines);
        // The wait only proves some tram line arrived; the exact count proves the 14-sample run
        // added none.
        Assert.Equal(tramLines + 1, bed.Diary.GetCountOfMonitoringValues());
    }

    [Fact]
    public void An_acknowledged_alarm_reaches_both_detectors()
    {
        var bed = Field();
        DriveTramLine(bed);
        DriveTramLine(bed);
        Eventually(() => bed.Dialogs.Shown.Count == 1);
        var lane = bed.Resolve<ITramLineReferenceAnomalyDetectionService>();
        var table = bed.Resolve<ISpreadingTableAnomalyDetectionService>();
        Assert.Equal(AlarmMessageValue.ANOMALY_IN_SPREADPATTERN, table.CurrentAlarm.Message);

        // Answering the dialog acknowledges the alarm, so both detectors drop their alarm
        // messages.
        bed.Dialogs.Answer(false);

        Eventually(() => lane.CurrentAlarm.Message == AlarmMessageValue.NONE && table.CurrentAlarm.Message == AlarmMessageValue.NONE);
        // After the acknowledgement the lane detector falls back to TEMPORARY but still recommends
        // a quality test, while the table detector stays PERMANENT.
        Assert.True(lane.CurrentAlarm.RecommendSpreadQualityTest);
        Assert.Equal(AnomalyValue.TEMPORARY, lane.CurrentAnomaly);
        Assert.Equal(AnomalyValue.PERMANENT, table.CurrentAnomaly);
        Eventually(() => bed.Resolve<IOverallAnomalyService>().CurrentAlarm.Message == AlarmMessageValue.NONE);
    }

    [Fact]
    public void More_cyclic_messages_than_fit_in_one_send_interval_keep_being_sent()
    {
        // 41 messages 25 ms apart take longer than the one-second cycle.
        var sender = new CountingSender();
        using var cyclic = new CyclicSenderService(sender, new[] { new Messages(41) }, new IoMLogger());

        // More than two full rounds of 41 can only arrive if sending goes on past the first
        // overrunning cycle.
        Eventually(() => sender.Count > 2 * 41);
    }

    private sealed class CountingSender : IMessageSender
    {
        private int _count;

        /// <summary>
        /// Send runs on the sender's thread while the test polls, so the count is written
        /// atomically and read volatile.
        /// </summary>
        public int Count => Volatile.Read(ref _count);

        public Task<bool> Send(IMessage message)
        {
            Interlocked.Increment(ref _count);
            return Task.FromResult(true);
        }
    }

    private sealed class Messages(int count) : ICyclicMessageProvider, IMessage
    {
        public uint Identifier => 1;
        public ReadOnlyMemory<byte> Data => new byte[8];
        /// <summary>
        /// The same message is handed out count times, each with the same identifier and eight zero
        /// bytes.
        /// </summary>
        public IEnumerable<IMessage> CreateMessages() => Enumerable.Repeat<IMessage>(this, count);
    }
}
