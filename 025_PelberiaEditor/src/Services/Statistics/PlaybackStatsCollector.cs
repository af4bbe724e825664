/*
 * Builds a timed log of media evaluation and player state changes for each playback session and
 * writes it to the debug log. Three event subscriptions run on the publisher's thread. Each
 * handler takes a shared lock over the session list. Each new state closes the previous one by
 * recording how long it lasted. A new-session event logs the time spent before the first Playing
 * state and the whole state list, then clears the list.
 */
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events.Stats;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using PlaybackEvaluationEvent = Pelberia.Editor.Model.Events.Stats.MediaEvaluatedEvent;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Services.Statistics;

public class PlaybackStatsCollector
{
  IEventManager EventsManager { get; set; }
  private ILogger _logger;
  /// <summary>
  /// The logger is created on first use, tagged with the runtime type.
  /// </summary>
  protected ILogger Logger => _logger ?? (_logger = Log.ForContext(this.GetType()));

  #region Subscriptions

  /// <summary>
  /// Holds the event subscriptions so that disposing it removes all of them at once.
  /// </summary>
  private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

  private readonly object _locker = new object();
  readonly List<IStateLogItem> SessionItems = new List<IStateLogItem>();

  public PlaybackStatsCollector(IEventManager eventsManager)
  {
    EventsManager = eventsManager;
    Subscribe();
  }

  void Subscribe()
  {
    _subscriptions.Add(
      EventsManager.GetEvent<Model.Events.Stats.NewPlaybackSeesionEvent>().Subscribe(NewPlaybackSeesionEventHandler, ThreadOption.PublisherThread)
    );
    _subscriptions.Add(
      EventsManager.GetEvent<PlaybackEvaluationEvent>().Subscribe(MediaEvaluatedEventHandler, ThreadOption.PublisherThread)
    );
    _subscriptions.Add(
      EventsManager.GetEvent<MediaPlayerStateChangedEvent>().Subscribe(MediaPlayerStateChangedHandler, ThreadOption.PublisherThread)
    );
  }

  void Unsubscribe()
  {
    _subscriptions.Dispose();
  }
  #endregion

  #region Handlers

  public void NewPlaybackSeesionEventHandler(EventArgs args)
  {
    lock (_locker)
    {
      if (SessionItems.Any())
      {
        // Items are ordered by start time, so states that came before the first Playing state are
        // summed in sequence.
        var items = SessionItems.OrderBy(l => l.StartTime);
        var firstPlayEvent = items.OfType<PlaybackStateLogItem>().FirstOrDefault(l => l.ActiveState == MediaState.Playing);
        // If no Playing state exists, firstPlayEvent is null and every item is summed. Example:
        // evaluations lasting 120 ms and 80 ms, then Playing, give 200 ms.
        var sumBeforeFirstPlay = items.TakeWhile(l => l != firstPlayEvent).Sum(l => l.ElapsedTime.TotalMilliseconds);
        Logger.Debug("Playback session - time to initiate play: {Elapsed}", TimeSpan.FromMilliseconds(sumBeforeFirstPlay));
        Logger.Debug("Playback session - {@StatesLog}", items.Select(l => l.ToString()));
      }
      // Clearing here starts the next session empty; it runs even when nothing was logged.
      SessionItems.Clear();
    }
  }

  public void MediaEvaluatedEventHandler(MediaEvaluatedEventArgs args)
  {
    lock (_locker)
    {
      // Stamps the duration of the previous state now that it has ended. The newest item keeps a
      // zero duration until a later event arrives.
      var prev = SessionItems.LastOrDefault();
      prev?.Set();
      SessionItems.Add(new EvaluationStateLogItem(args.State, args.ProviderType));
    }
  }

  public void MediaPlayerStateChangedHandler(MediaPlayerStateChangedEventArgs args)
  {
    lock (_locker)
    {
      var prev = SessionItems.LastOrDefault();
      prev?.Set();
      SessionItems.Add(new PlaybackStateLogItem(args.State));
    }
  }

  #endregion


  #region State log items

  /// <summary>
  /// Base for log entries. StartTime is taken in UTC when the entry is created, and ElapsedTime
  /// stays zero until Set runs.
  /// </summary>
  private abstract class StateLogItem<T> : IStateLogItem
  {
    public DateTime StartTime { get; } = DateTime.UtcNow;

    public TimeSpan ElapsedTime { get; private set; }

    public T ActiveState { get; protected set; }

    public void Set()
    {
      // Measures from creation to now; calling Set again lengthens the duration.
      ElapsedTime = DateTime.UtcNow - StartTime;
    }

    public override string ToString()
    {
      return string.Format("[{0}] for {1}", ActiveState, ElapsedTime);
    }
  }

  class PlaybackStateLogItem : StateLogItem<MediaState>
  {
    public PlaybackStateLogItem(MediaState state)
    {
      ActiveState = state;
    }
  }

  class EvaluationStateLogItem : StateLogItem<PlaybackEvaluationState>
  {
    string ProviderType;

    public EvaluationStateLogItem(PlaybackEvaluationState state, string providerType)
    {
      ActiveState = state;
      ProviderType = providerType;
    }

    public override string ToString()
    {
      return string.Format("[{0}] '{1}' for {2}", ActiveState, ProviderType, ElapsedTime);
    }
  }

  /// <summary>
  /// Lets one list hold both generic entry kinds for ordering and summing.
  /// </summary>
  interface IStateLogItem
  {
    DateTime StartTime { get; }
    TimeSpan ElapsedTime { get; }

    void Set();
  }
  #endregion
}
