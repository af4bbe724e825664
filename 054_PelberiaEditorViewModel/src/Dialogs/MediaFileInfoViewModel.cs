/*
 * Holds the display strings for one media file's details, filled from an IMediaInfo by Update or
 * reset by Clear. Update reads the first stream whose codec type is video and the first whose
 * codec type is audio, and a missing stream sets its fields to NotAvailable.
 */
using System;
using System.Linq;
using ReactiveUI;
using Pelberia.Client.Media.Core.Utilities.VideoInfo;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class MediaFileInfoViewModel : ReactiveObject
{
  internal static readonly string NotAvailable = "NA";

  private string _format;
  public string Format
  {
    get => _format;
    set => this.RaiseOnUIAndSetIfChanged(ref _format, value);
  }
  private TimeSpan _duration;
  public TimeSpan Duration
  {
    get => _duration;
    set => this.RaiseOnUIAndSetIfChanged(ref _duration, value);
  }
  private string _videoCodec;
  public string VideoCodec
  {
    get => _videoCodec;
    set => this.RaiseOnUIAndSetIfChanged(ref _videoCodec, value);
  }
  private string _audioCodec;
  public string AudioCodec
  {
    get => _audioCodec;
    set => this.RaiseOnUIAndSetIfChanged(ref _audioCodec, value);
  }
  private string _videoSpecs;
  public string VideoSpecs
  {
    get => _videoSpecs;
    set => this.RaiseOnUIAndSetIfChanged(ref _videoSpecs, value);
  }
  internal void Update(IMediaInfo mediaInfo)
  {
    Format = mediaInfo.FormatLongName;
    Duration = mediaInfo.Duration;
    var vs = mediaInfo.Streams.FirstOrDefault(s => s.CodecType == "video");
    if (vs is not null)
    {
      VideoCodec = vs.CodecLongName + " (" + vs.PixelFormat + ")";
      // A width of 1920, height of 1080 and frame rate of 25 give "1920x1080 @ 25fps".
      VideoSpecs = $"{vs.Width}x{vs.Height} @ {vs.FrameRate}fps";
    }
    else
    {
      VideoCodec = NotAvailable;
      VideoSpecs = NotAvailable;
    }

    var vau = mediaInfo.Streams.FirstOrDefault(s => s.CodecType == "audio");
    if (vau is not null)
    {
      // Concatenating an empty string turns a null codec name into an empty string rather than
      // null.
      AudioCodec = vau.CodecLongName + "";
    }
    else
    {
      AudioCodec = NotAvailable;
    }
  }

  internal void Clear()
  {
    Format = NotAvailable;
    // Duration has no text placeholder, so it resets to zero instead.
    Duration = TimeSpan.Zero;
    VideoCodec = NotAvailable;
    VideoSpecs = NotAvailable;
    AudioCodec = NotAvailable;

  }
}
