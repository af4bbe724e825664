/*
 * Converts an imported package into two target shapes: an edit with numbered clip records that
 * carry timings and text overlays, and a lazy sequence of capture events, each paired with its
 * tags. Both paths walk the package's sets and their events in order and turn second-based start
 * and end times into milliseconds or TimeSpans. When the package's own drawing has shapes, both
 * paths put an extra item covering the whole package first. That item uses the shared overlay
 * title.
 */
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using LanvaLix;
using LanvaLix.Assets;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Client.Import;

/// <summary>
/// Text for the package-level item: TransformToEdit uses both values on its overlay clip, and
/// TransformToEvents uses the title as that event's only tag.
/// </summary>
public static class TextOverlayConstants
{
    public static readonly string EditOverlayTitle = "Imported Overlay";
    public static readonly string EditOverlayComments = "Imported timeline text overlay from a Teltevel package import and conversion to a Synergy Edit.";
}

public static class Converter
{
    // Convert the Teltevel package to a CustomerEdit
    public static Tuple<CustomerEdit, IReadOnlyList<CustomerClipData>> TransformToEdit(Package pkg, string sportId = "570aaedc46c5d11de0f8c0bc")
    {
        // ClipCount is filled in only after the clip list is complete.
        var edit = new CustomerEdit()
        {
            Title = pkg.Title,
            EditType = EditType.Instance,
            Sport = new DocumentRef(sportId)
        };
        edit.MediaSources = new();

        // Produces one clip per event, in set order and then event order; for example, StartTime
        // 12.25 becomes StartIn 12250, and Convert.ToInt32 throws OverflowException beyond int
        // milliseconds, about 24.8 days.
        var clips = pkg.Sets.SelectMany(set =>
        {
            return set.Events.Select(ev =>
            {
                var cd = new CustomerClipData
                {
                    Clip = new CustomerClip
                    {
                        Color = set.Color,
                        Title = set.Title,
                        Comments = ev.Notes,
                        Timings = new()
                        {
                            StartIn = Convert.ToInt32(TimeSpan.FromSeconds(ev.StartTime).TotalMilliseconds),
                            StartOut = Convert.ToInt32(TimeSpan.FromSeconds(ev.EndTime).TotalMilliseconds)
                        },
                        MediaSources = new()
                    },
                    Overlay = OverlayConverter.TransformToTextOverlay(ev.Drawing)
                };

                return cd;
            });
        }).ToList();

        // A null drawing or shape list skips the package clip without throwing.
        if (pkg.Drawing?.Shapes?.Any() == true)
        {
            TextOverlayModelV2 packageOverlay = OverlayConverter.TransformToTextOverlay(pkg.Drawing);
            // Inserted at index 0 before numbering, so it always takes Order 1.
            clips.Insert(0, new CustomerClipData
            {
                Clip = new CustomerClip
                {
                    Title = TextOverlayConstants.EditOverlayTitle,
                    Comments = TextOverlayConstants.EditOverlayComments,
                    Timings = new()
                    {
                        StartIn = Convert.ToInt32(TimeSpan.FromSeconds(pkg.StartTime).TotalMilliseconds),
                        StartOut = Convert.ToInt32(TimeSpan.FromSeconds(pkg.EndTime).TotalMilliseconds)
                    },
                    MediaSources = new()
                },
                Overlay = packageOverlay
            });
        }

        // Orders are 1-based and follow list position: with a package clip and two events the
        // orders are 1, 2, 3; without it they are 1, 2.
        int order = 1;
        clips.ForEach(c => c.Clip.Order = order++);

        edit.ClipCount = clips.Count();

        return new Tuple<CustomerEdit, IReadOnlyList<CustomerClipData>>(edit, clips.AsReadOnly());
    }

    /// <summary>
    /// This is a lazy iterator, so nothing is built until it is enumerated, and each enumeration
    /// creates new objects. Each event gets a single MAIN timing and no overlay data.
    /// </summary>
    public static IEnumerable<Tuple<LocalCaptureEvent, IReadOnlyList<EventTag>>> TransformToEvents(Package pkg)
    {
        // make sure to get any package-level overlay when importing clips
        if (pkg.Drawing?.Shapes?.Any() == true)
        {
            yield return new Tuple<LocalCaptureEvent, IReadOnlyList<EventTag>>(new LocalCaptureEvent()
            {
                VideoSource = new HyperAsset
                {
                    EventTimings = new List<EventTiming>
                    {
                        new EventTiming
                        {
                            EventTimingType = EventAssetType.MAIN,
                            StartTime = TimeSpan.FromSeconds(pkg.StartTime),
                            EndTime = TimeSpan.FromSeconds(pkg.EndTime)
                        }
                    }
                }
            }, new List<EventTag>
                {
                    new()
                    {
                        Text= TextOverlayConstants.EditOverlayTitle, Active = true
                    }
                }.AsReadOnly());
        }

        foreach (var set in pkg.Sets)
        {
            foreach (var ev in set.Events)
            {
                yield return new Tuple<LocalCaptureEvent, IReadOnlyList<EventTag>>(new LocalCaptureEvent()
                {
                    VideoSource = new HyperAsset
                    {
                        EventTimings = new List<EventTiming>
                        {
                            new EventTiming
                            {
                                EventTimingType = EventAssetType.MAIN,
                                StartTime = TimeSpan.FromSeconds(ev.StartTime),
                                EndTime = TimeSpan.FromSeconds(ev.EndTime)
                            }
                        }
                    }
                }, CollectTagsForEvent(set, ev).ToList().AsReadOnly());
            }
        }
    }

    /// <summary>
    /// Tag order is fixed, with the set title first. Distinct removes only repeated labels, so a
    /// label equal to the set title still adds a second tag with that text.
    /// </summary>
    static IEnumerable<EventTag> CollectTagsForEvent(Set set, Event ev)
    {
        yield return new EventTag()
        {
            Text = set.Title, Active = true
        };

        foreach (string label in ev.Labels.Distinct())
        {
            yield return new EventTag()
            {
                Text = label, Active = true
            };
        }
    }
}

/// <summary>
/// Pairs a converted clip with its text overlay; TransformToEdit sets both properties on every
/// instance it creates.
/// </summary>
public class CustomerClipData
{
    public CustomerClip Clip { get; set; } = null!;
    public TextOverlayModelV2? Overlay { get; set; } = null!;
}
