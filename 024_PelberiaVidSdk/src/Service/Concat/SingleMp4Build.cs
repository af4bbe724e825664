/*
 * Describes one MP4 to assemble from ordered video or image inputs plus time-bounded overlays.
 * Concatter serializes it to JSON with Newtonsoft as the tool's input. Times and durations are
 * stored as whole milliseconds.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Vid.Sdk.Service.Concat
{
    public class SingleMp4Build
    {
        /// <summary>
        /// The public fields start out referencing the private lists, so items added through
        /// AddInput and AddOverlay show up in them. Assigning a new sequence to either field
        /// detaches it from those methods.
        /// </summary>
        public IEnumerable<SingleMp4BuildInputItem> Inputs;
        public IEnumerable<SingleMp4BuildOverlayItem> Overlays;
        List<SingleMp4BuildInputItem> _inputs = new List<SingleMp4BuildInputItem>();
        List<SingleMp4BuildOverlayItem> _overlays = new List<SingleMp4BuildOverlayItem>();

        public SingleMp4Build()
        {
            Inputs = _inputs;
            Overlays = _overlays;
        }

        public void AddInput(SingleMp4BuildInputItem item)
        {
            _inputs.Add(item);
        }

        public void AddOverlay(SingleMp4BuildOverlayItem item)
        {
            _overlays.Add(item);
        }
    }

    public abstract class SingleMp4BuildInputItem
    {
        public string Uri { get; }
        public ulong? Duration { get; set; }

        public SingleMp4BuildInputItem(string uri)
        {
            Uri = uri;
        }

        public SingleMp4BuildInputItem(string uri, TimeSpan duration)
        {
            Uri = uri;
            // The cast drops fractional milliseconds; for example, 1234.9 ms is stored as 1234.
            Duration = (ulong)duration.TotalMilliseconds;
        }
    }

    public class SingleMp4BuildOverlayItem
    {
        public string Uri { get; }
        public ulong? StartTime { get; set; }
        public ulong? StopTime { get; set; }
        public ulong? TransparencyColor { get; set; }

        public SingleMp4BuildOverlayItem(string uri)
        {
            Uri = uri;
            StartTime = 0;
            // Without a stop time, the overlay runs until int.MaxValue ms, which is 2,147,483,647
            // ms or about 24.8 days.
            StopTime = int.MaxValue;
        }

        public SingleMp4BuildOverlayItem(string uri, TimeSpan start)
        {
            Uri = uri;
            StartTime = (ulong)start.TotalMilliseconds;
            StopTime = int.MaxValue;
        }

        public SingleMp4BuildOverlayItem(string uri, TimeSpan start, TimeSpan stop)
        {
            Uri = uri;
            StartTime = (ulong)start.TotalMilliseconds;
            StopTime = (ulong)stop.TotalMilliseconds;
        }
    }

    public class VideoInputItem : SingleMp4BuildInputItem
    {
        /// <summary>
        /// Optional start offset in milliseconds; the first two constructors leave it null.
        /// </summary>
        public ulong? StartTime { get; set; }

        public VideoInputItem(string uri) : base(uri)
        {
        }

        public VideoInputItem(string uri, TimeSpan duration) : base(uri, duration)
        {
        }

        public VideoInputItem(string uri, TimeSpan duration, TimeSpan startTime) : base(uri, duration)
        {
            StartTime = (ulong)startTime.TotalMilliseconds;
        }
    }

    public class ImageInputItem : SingleMp4BuildInputItem
    {
        /// <summary>
        /// Images need a duration, so there is no constructor without one.
        /// </summary>
        public ImageInputItem(string uri, TimeSpan duration) : base(uri, duration)
        {
        }
    }
}
