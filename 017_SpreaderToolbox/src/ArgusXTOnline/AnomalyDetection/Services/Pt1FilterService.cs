/*
 * Smooths normalized width and angle values through a filter pair that the factory builds with the
 * monitoring settings' PT1FilterStep. Callers seed it with Initialize, feed samples to Update and
 * read CurrentValue. On each SettingsChanged event, the pair is rebuilt with the current step and
 * seeded with the old pair's outputs.
 */
using SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Filter;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Models;
using SpreaderToolbox.ArgusXTOnline.Monitoring.Services;
using Selviria.IoM.AppFramework.Core;

namespace SpreaderToolbox.ArgusXTOnline.AnomalyDetection.Services
{
    public class Pt1FilterService : SafeDisposable, IPt1FilterService
    {
        #region Private field 

        private readonly IOnlineMonitoringService _onlineMonitoringService;
        private readonly IPt1PairFactory _factory;

        private IPt1Pair _filter;
 
        #endregion

        #region Constructor

        public Pt1FilterService(IOnlineMonitoringService onlineMonitoringService, IPt1PairFactory factory)
        {
            _onlineMonitoringService = onlineMonitoringService;
            _factory = factory;
            
            // This runs before subscribing because every member dereferences _filter.
            CreateFilter();

            _onlineMonitoringService.SettingsChanged += OnSettingsChanged;    
        }

        #endregion

        #region Public properties

        public MonitoringVector<Normalized> CurrentValue => MonitoringVector.Normalized(
            _filter.WidthValue, _filter.AngleValue);

        #endregion
        
        #region Public methods

        public void Initialize(MonitoringVector<Normalized> value)
        {
            _filter.Initialize(value.Width, value.Angle);
        }

        public void Update(MonitoringVector<Normalized> value)
        {
            _filter.Update(value.Width, value.Angle);
        }

        #endregion
        
        #region Private methods

        private void UpdateFilterStepValue()
        {
            // The old pair is kept because CreateFilter overwrites _filter; its last outputs seed
            // the new pair, so filtering resumes from the same width and angle.
            var oldFilter = _filter;

            CreateFilter();

            _filter.Initialize(oldFilter.WidthValue, oldFilter.AngleValue);
        }
        
        private void CreateFilter()
        {
            _filter = _factory.Create(_onlineMonitoringService.Settings.PT1FilterStep);
        }

        #endregion

        #region Eventhandler
        
        private void OnSettingsChanged(object sender, MonitoringSettingsEventArgs e)
        {
            UpdateFilterStepValue();
        }
        
        #endregion
        
        #region Dispose pattern

        protected override void Dispose(bool disposing)
        {
            // Detaching stops the monitoring service from holding this instance and rebuilding its
            // filter after disposal.
            _onlineMonitoringService.SettingsChanged -= OnSettingsChanged;    
        }

        #endregion
    }
}
