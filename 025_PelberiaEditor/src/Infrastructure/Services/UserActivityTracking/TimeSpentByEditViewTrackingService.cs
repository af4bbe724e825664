/*
 * Counts the seconds spent in each edit view type and reports them to telemetry. A one-second
 * timer samples the last active panel and adds one to that view's bucket. Every 300 ticks, or on
 * StopAndFlush, the non-empty buckets go to the spent-time counter and both the buckets and the
 * countdown are reset. A window is reported only if the user is active at reporting time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Telemetry;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Infrastructure.Services.UserActivityTracking;

public class TimeSpentByEditViewTrackingService : ServiceWithEvents, ITimeSpentByEditViewTrackingService
{
    private static readonly IReadOnlyDictionary<PresentationViewType, long> EmptyDictionary = new Dictionary<PresentationViewType, long>();
    private const int SamplePeriodInSeconds = 1;
    /// <summary>
    /// Counted in ticks, so with 1-second sampling a report goes out about every 300 seconds.
    /// </summary>
    private const int SendingInterval = 300;
    private readonly IUserActivityDetectionService _userActivityDetectionService;
    private readonly ActivePanelManager _activePanelManager;
    private readonly IUniversalTimer _timer;
    private Dictionary<PresentationViewType, long> _deltaBuckets;
    private int _sendingCountdown;
    
    public IReadOnlyDictionary<PresentationViewType, long>? LastReportedData { get; private set; }
    
    public TimeSpentByEditViewTrackingService(IDependencyInjectionContainer container, IEventManager eventManager, IUserActivityDetectionService userActivityDetectionService, ActivePanelManager activePanelManager) : base(eventManager)
    {
        _userActivityDetectionService = userActivityDetectionService;
        _activePanelManager = activePanelManager;
        _sendingCountdown = SendingInterval;
        _deltaBuckets = CreateEmptyBuckets();
        _timer = container.GetService<IUniversalTimer>();
        _timer.Interval = TimeSpan.FromSeconds(SamplePeriodInSeconds);
    }
    
    /// <summary>
    /// The IsEnabled check keeps a second Start from attaching the tick handler twice.
    /// </summary>
    public void Start()
    {
        if (!_timer.IsEnabled)
        {
            _timer.Tick += OnTimerTick;
            _timer.Start(false);
        }
    }

    /// <summary>
    /// Reports the partial window only when some bucket is above zero, and leaves LastReportedData
    /// unchanged otherwise.
    /// </summary>
    public void StopAndFlush()
    {
        if (_timer.IsEnabled)
        {
            _timer.Stop();
            _timer.Tick -= OnTimerTick;
        }
        
        var dataToReport = GetDataToReport();
        // The flush resets the buckets and countdown, so a later Start begins a fresh window.
        if (dataToReport.Any(kvp => kvp.Value > 0))
        {
            LastReportedData = dataToReport;
            UpdateTelemetryMetric(LastReportedData);
        }

        _sendingCountdown = SendingInterval;
        _deltaBuckets = CreateEmptyBuckets();
    }

    private void OnTimerTick(object? sender, EventArgs e)
    {
        var lastActivePanelDescriptor = _activePanelManager.GetLastActivePanel();
        HandleTimeTickWithLastActivePanel(lastActivePanelDescriptor);
    }

    /// <summary>
    /// Internal so a tick can be driven directly with a chosen panel, without the timer.
    /// </summary>
    internal void HandleTimeTickWithLastActivePanel(PanelDescriptor? lastActivePanelDescriptor)
    {
        // A view type without a bucket (no panel active yet: None) is not counted.
        if (lastActivePanelDescriptor is not null && _deltaBuckets.ContainsKey(lastActivePanelDescriptor.ViewType))
        {
            _deltaBuckets[lastActivePanelDescriptor.ViewType]++;
        }
        
        // Example: from 300, after 300 ticks with 120 in TaggingView and 180 in PlaylistView, the
        // countdown reaches 0 and those two counts are sent.
        _sendingCountdown--;

        if (_sendingCountdown <= 0)
        {
            // Unlike StopAndFlush, this sets LastReportedData even when the result is empty.
            LastReportedData = GetDataToReport();
            UpdateTelemetryMetric(LastReportedData);

            _sendingCountdown = SendingInterval;
            _deltaBuckets = CreateEmptyBuckets();
        }
    }
    
    private IReadOnlyDictionary<PresentationViewType, long> GetDataToReport()
    {
        // Inactivity at report time discards the whole window, including seconds counted while the
        // user was still active.
        if (!_userActivityDetectionService.IsUserActive)
        {
            return EmptyDictionary;
        }

        var nonEmptyBuckets = _deltaBuckets
            .Where(kvp => kvp.Value > 0)
            .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

        return nonEmptyBuckets;
    }

    private static void UpdateTelemetryMetric(IReadOnlyDictionary<PresentationViewType, long> dataToReport)
    {
        foreach (var delta in dataToReport)
        {
            // When no meter is available, nothing is sent and the window is still reset by the
            // caller.
            var meter = OpenTelemetryClient.Instance.Meter;
            if (meter is null)
            {
                continue;
            }
            
            meter.AddSpentTimeForActiveEditInViewType(delta.Value, delta.Key);
        }
    }

    /// <summary>
    /// Only these seven view types get buckets, so ticks in any other view type are ignored.
    /// </summary>
    private static Dictionary<PresentationViewType, long> CreateEmptyBuckets()
        => new()
        {
            { PresentationViewType.TaggingView, 0 },
            { PresentationViewType.StaticFramesView, 0 },
            { PresentationViewType.OverlayView, 0 },
            { PresentationViewType.MediaInfoView, 0 },
            { PresentationViewType.ConsolidationView, 0 },
            { PresentationViewType.PlaylistView, 0 },
            { PresentationViewType.ChatView, 0 }
        };
}
