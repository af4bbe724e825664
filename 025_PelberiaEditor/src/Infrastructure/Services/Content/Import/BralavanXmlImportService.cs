/*
 * Imports an XML file of timed, coded instances into an edit as clips. Instances with the same
 * start and end are merged into one DataPack, which then passes through three batched phases:
 * local capture events are created, event tags built from codes and labels are added, and clips
 * referencing both are created. Each phase needs the results of the one before, so the phases run
 * one after another while the batches within a phase run concurrently. Instance times are read as
 * seconds and turned into offsets within the media segment that contains them.
 */
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Media;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using LanvaLix;
using LanvaLix.Assets;
using LanvaLix.Editor;
using LanvaLix.Tagging;

using SportEventRef = LanvaLix.Sport.SportEventRef;

namespace Pelberia.Editor.Infrastructure.Services.Content.Import;

public class BralavanXmlImportService : IBralavanXmlImportService
{
  public BralavanXmlImportService(IFileSystemHelper fileSystemHelper, IDataAggregator dataAggregator, IHyperManagerService assetLocator, IUserContext userContext)
  {
    _fileSystemHelper = fileSystemHelper;
    _dataAggregator = dataAggregator;
    _assetLocator = assetLocator;
    _userContext = userContext;
  }

  /// <summary>
  /// Returns false when the file yields no instances or the edit has no media segments; otherwise
  /// returns true after all three phases.
  /// </summary>
  public async Task<bool> ImportXml(CustomerEditState edit, string pathToFile)
  {
    // The result is null when the file is empty or fails to parse; otherwise it holds only the
    // instances the parser accepted.
    BralavanData? data = await ImportXml(pathToFile).ConfigureAwait(false);
    if (data?.Instances is null || !data.Instances.Any())
    {
      Log.Warning("No data to import from Bralavan XML");
      return false;
    }

    // Identifiers are deduplicated so that each media asset is looked up only once.
    string[] mediaIdentifiers = edit.Data.MediaSources.Select(s => s.MediaIdentifier).Distinct().ToArray();

    List<Client.Media.Primitives.HyperAssetLookup> lookups = mediaIdentifiers
      .Select(s => new Client.Media.Primitives.HyperAssetLookup { AssetID = s }).ToList();

    await _assetLocator.ProcessAsync(lookups).ConfigureAwait(false);

    // The repository is read only after ProcessAsync has run over these same lookup objects. The
    // segment order follows the edit's media sources, and FindSegment treats that order as one
    // continuous timeline.
    IAssetInfo[] segments = lookups.Select(l => _assetLocator.Repository.Get(l)).ToArray();
    if (segments.Length == 0)
    {
      Log.Warning("No media segments to import Bralavan XML into");
      return false;
    }

    // Ordering by the (Start, End) tuple sorts by start and then by end, and Order is 1-based, so
    // the earliest group becomes clip 1.
    List<DataPack> dataPacks = data.Instances
        .GroupBy(instance => (instance.Start, instance.End))
        .OrderBy(x => x.Key)
        .Select((grp, index) => new DataPack()
        {
          Order = index + 1,
          InstanceGrouping = grp,
        }).ToList();

    dataPacks.ForEach(x =>
    {
      LocalCaptureEvent? localCaptureEvent = null;

      // Start is in seconds, so 12.5 becomes 12500 ms. The returned offset is the total duration
      // of the segments before the one that was found.
      x.Segment = FindSegment(segments, TimeSpan.FromMilliseconds(x.InstanceGrouping.Key.Start * 1000), out TimeSpan offset);
      x.SegmentOffset = offset;
      if (x.Segment is not null)
      {
        localCaptureEvent = new LocalCaptureEvent
        {
          Sport = _userContext.Current.DefaultSport,
          VideoSource = new HyperAsset
          {
            Asset = new AssetRef
            {
              AssetId = x.Segment.AssetID,
            },
            EventTimings =
            [
              new EventTiming
              {
                EventTimingType = LanvaLix.Sport.EventAssetType.EventOnly,
                DurationType = EventTimingDurationType.DurationEvent,
                StartTime = TimeSpan.FromMilliseconds(x.InstanceGrouping.Key.Start * 1000) - x.SegmentOffset,
                EndTime = TimeSpan.FromMilliseconds(x.InstanceGrouping.Key.End * 1000) - x.SegmentOffset,
                InstanceTime = null
              }
            ]
          }
        };
      }

      x.LocalCaptureEvent = localCaptureEvent;
    });

    // Add local capture events in batches
    await Task.WhenAll(
      dataPacks
        .Select(x => x.LocalCaptureEvent!)
        .Chunk(CreateBatchSize)
        .ToArray()
        .Select(batch => _dataAggregator.LocalCaptureEvents.Create(batch)))
      .ConfigureAwait(false);

    // This runs only after every capture event batch has completed, because the reference takes
    // each created event's Id.
    dataPacks.ForEach(x =>
    {
      x.SportEventRef = new()
      {
        Id = x.LocalCaptureEvent!.Id,
        Type = "LocalCaptureEvent",
        Sport = new(_userContext.Current.DefaultSport.Id),
      };

      // ReSharper disable once PossibleMultipleEnumeration
      IEnumerable<string> codes = x.InstanceGrouping.Select(instance => instance.Code);
      IEnumerable<string> labels = x.InstanceGrouping
        .Where(instance => !string.IsNullOrEmpty(instance.Label))
        .Select(instance => instance.Label!);

      // ReSharper disable once PossibleMultipleEnumeration
      IEnumerable<string> bralavanTags = codes.Concat(labels).Distinct();

      // Codes and labels are merged and deduplicated before mapping, so a text shared by several
      // instances in the group is mapped only once. One text may yield several tags.
      x.EventTags = bralavanTags
        .SelectMany(tag => BralavanTagMapper.MapTextToEventTags(tag, x.SportEventRef))
        .ToList();

      string uniqueFreeTexts = x.InstanceGrouping.Select(instance => instance.FreeText)
        .Where(freeText => !string.IsNullOrEmpty(freeText))
        .Distinct()
        .ToJoinedString(", ");

      // Create a single TextOverlay by joining all free text with commas.
      x.SimpleTextOverlay = string.IsNullOrEmpty(uniqueFreeTexts) ? null : uniqueFreeTexts;
    });

    // Add event tags in batches
    await Task.WhenAll(
      dataPacks
        .SelectMany(x => x.EventTags)
        .Chunk(CreateBatchSize)
        .ToArray()
        .Select(batch => _dataAggregator.EventTags.Add(batch)))
      .ConfigureAwait(false);

    dataPacks.ForEach(x =>
    {
      // Clip timings are milliseconds from the start of the segment. For example, an instance from
      // 75.5 s to 80 s, in a second segment that follows a 60 s first one, gives StartIn 15500 and
      // StartOut 20000. The clip's media sources keep only those of the matched segment, while the
      // editor clip state carries all of the edit's sources.
      x.CustomerClipState = new CustomerClipState(new EditorClip
      {
        CustomerClip = new CustomerClip
        {
          Edit = new DocumentRef { Id = edit.Data.Id, Iid = edit.Data.Iid },
          Title = $"Clip {x.Order}",
          Comments = null,
          IsGroup = false,
          Order = x.Order,
          MediaSources = edit.Data.MediaSources.Where(ms => ms.MediaIdentifier == x.Segment!.AssetID).ToList(),
          Color = "#15499E",
          Timings =
          {
            StartIn = Convert.ToInt32(x.InstanceGrouping.Key.Start * 1000 - x.SegmentOffset.TotalMilliseconds),
            StartOut = Convert.ToInt32(x.InstanceGrouping.Key.End * 1000 - x.SegmentOffset.TotalMilliseconds),
          },
          Event = x.SportEventRef,
          SimpleTextOverlay = x.SimpleTextOverlay
        },
        MediaSources = edit.Data.MediaSources,
        Tags = x.EventTags,
        CustomerEvent = x.LocalCaptureEvent
      });
    });

    // Add Clips in batches
    await Task.WhenAll(
      dataPacks
        .Select(x => x.CustomerClipState!)
        .Chunk(CreateBatchSize)
        .ToArray()
        .Select(batch => _dataAggregator.Clips.Create(batch)))
      .ConfigureAwait(false);

    return true;
  }

  /// <summary>
  /// Walks the segments in order, subtracting each duration from the clip start until the remainder
  /// falls inside a segment. For example, with durations of 60000 and 90000 ms and a start of 75 s,
  /// the first segment is skipped, the offset becomes 60 s, and the remaining 15 s lands in the
  /// second segment. A start past the end of every segment falls back to the last segment; Last
  /// would throw on an empty array, which the caller rules out.
  /// </summary>
  private static IAssetInfo? FindSegment(IAssetInfo[] segments, TimeSpan clipStart, out TimeSpan offset)
  {
    offset = TimeSpan.Zero;
    foreach (IAssetInfo segment in segments)
    {
      TimeSpan duration = TimeSpan.FromMilliseconds(segment.Duration);

      if (clipStart < duration)
        return segment;

      offset += duration;
      clipStart -= duration;
    }

    return segments.Last();
  }

  /// <summary>
  /// Returns null for empty content, and also for any exception from repair or parsing after
  /// logging it, so callers see only data or null.
  /// </summary>
  internal async Task<BralavanData?> ImportXml(string pathToFile)
  {
    string text = await _fileSystemHelper.ReadAllTextAsync(pathToFile).ConfigureAwait(false);

    if (string.IsNullOrEmpty(text))
    {
      return null;
    }

    try
    {
      text = XmlHelper.FixMalformedXml(text);
      return BralavanXmlParser.TryParseXml(text);
    }
    catch (Exception e)
    {
      Log.Error(e, "Import XML failed");
      return null;
    }
  }

  /// <summary>
  /// Holds the per-group state that is filled step by step across the import phases; each property
  /// set later stays null until its phase has run.
  /// </summary>
  internal class DataPack
  {
    public int Order { get; init; }
    public IGrouping<(double Start, double End), BralavanInstance> InstanceGrouping { get; init; }

    public LocalCaptureEvent? LocalCaptureEvent { get; set; }

    public SportEventRef? SportEventRef { get; set; }

    public List<EventTag>? EventTags { get; set; }

    public string? SimpleTextOverlay { get; set; }

    public CustomerClipState? CustomerClipState { get; set; }

    public IAssetInfo? Segment { get; set; }

    public TimeSpan SegmentOffset { get; set; }
  }

  #region Private fields

  private readonly IFileSystemHelper _fileSystemHelper;
  private readonly IDataAggregator _dataAggregator;
  private readonly IHyperManagerService _assetLocator;
  private readonly IUserContext _userContext;

  /// <summary>
  /// This is the maximum number of items per create or add call; all batches within a phase are
  /// sent at the same time.
  /// </summary>
  private const int CreateBatchSize = 500;
  #endregion
}
