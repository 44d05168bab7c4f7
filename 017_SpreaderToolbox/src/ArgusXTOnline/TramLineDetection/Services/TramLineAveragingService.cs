/*
 * Turns a detected tram line into a single averaged monitoring value. The normalized throwing
 * vectors of the samples are averaged, disc speed and shutter position are averaged over both
 * sides, and the tram line's start and end times are kept. Before returning the average as event
 * args, Transform also queues a current tram line norm values message on the debug message
 * service. That message numbers the tram line one past the diary's count of monitoring values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selviria.SelmeRo.CommonTypes;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using SpreaderToolbox.ArgusXTOnline.Calculation;
using SpreaderToolbox.ArgusXTOnline.Communication.Models;
using SpreaderToolbox.ArgusXTOnline.Communication.Services;
using SpreaderToolbox.ArgusXTOnline.Dataflow;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.Common.Extensions;
using SpreaderToolbox.ArgusXTOnline.TramLineDetection.Models;
using SpreaderToolbox.DependencyServices.StateServiceInterface;

namespace SpreaderToolbox.ArgusXTOnline.TramLineDetection.Services {

    /// <summary>
    /// Holds no state between calls; each result depends only on the input tram line and on the
    /// diary count at the time of the call.
    /// </summary>
    public class TramLineAveragingService : ITramLineAveragingService {

        private readonly IDebugMessageService _debugMessageService;
        private readonly IDiaryAccessor _diaryAccessor;

        public TramLineAveragingService(IDebugMessageService debugMessageService,
                                        IDiaryAccessor diaryAccessor) {
            _debugMessageService = debugMessageService;
            _diaryAccessor = diaryAccessor;
        }

        public TramLineAverageEventArgs Transform(TramLineDetectedEventArgs input) {

            var average = CalculateAverageFor(input.TramLine);
            // The id is one past the diary's current count; for example, 4 stored monitoring
            // values give id 5.
            var tramlineId = (ushort)(_diaryAccessor.GetCountOfMonitoringValues() + 1);
            // The duration falls back to TimeSpan.Zero when either timestamp is null, because
            // GetValueOrDefault on the nullable difference then yields the default.
            var pt1Values = new CurrentTramlineNormValuesMessage((float)average.normalizedThrowingWidthSk,
                                                                    (float)average.normalizedThrowingAngleSk,
                                                                    tramlineId,
                                                                    (average.stoppedAt - average.startedAt).GetValueOrDefault());
            // The message is only queued here; actual sending is left to the debug message
            // service.
            _debugMessageService.Enqueue(pt1Values);

            var eventArgs = new TramLineAverageEventArgs(average);
            return eventArgs;
        }

        private SpreaderMonitoringValue CalculateAverageFor(TramLine tramLine) {

            // Each sample contributes a left and a right reading, so dividing every pair sum by
            // twice the sample count gives the mean over all readings. For example, samples (700,
            // 710) and (720, 730) give 2860 / 4 = 715.
            double sampleAmount = tramLine.Samples.Count * 2;

            var discSpeedAvg = 0d;
            var shutterPositionAvg = 0d;
            var normThrowingVectors = new List<MonitoringVector<Normalized>>(tramLine.Samples.Count);

            foreach (var sample in tramLine.Samples) {
                normThrowingVectors.Add(new NormalizedThrowingVector(sample).Value);

                var discSpeedSample = sample.SpreaderDiscSpeed;
                var shutterPositionSample = sample.ShutterPosition;
                discSpeedAvg += ((discSpeedSample.Left + discSpeedSample.Right) / sampleAmount);
                shutterPositionAvg += ((shutterPositionSample.Left + shutterPositionSample.Right) / sampleAmount);
            }

            // Vector averaging relies on an Average extension for normalized monitoring vectors.
            // On the path from TramLineDetectionService, the list always holds at least five
            // vectors.
            var averageThrowingVector = normThrowingVectors.Average();
            var startTime = tramLine.TimeStart.DateTime;
            var endTime = tramLine.TimeEnd.DateTime;

            return new SpreaderMonitoringValue {
                normalizedThrowingAngleSk = averageThrowingVector.Angle,
                normalizedThrowingWidthSk = averageThrowingVector.Width,
                startedAt = startTime,
                stoppedAt = endTime,
                meanTimestamp = startTime.AverageWith(endTime),
                discSpeed = discSpeedAvg,
                shutterPosition = shutterPositionAvg
            };
        }

    }
}
