/*
 * Keys, file extensions and folder names used when reading a TelteVel package, grouped by the part
 * of the data they address: package, video, structure, drawing, timings, events and colours. Most
 * entries are static readonly strings rather than const, so they cannot be used as switch case
 * labels or attribute arguments.
 */
namespace Pelberia.Client.Import;

internal static class TelteVelConstants
{
  internal const string BasketBallSportId = "570aaedc46c5d11de0f8c0bc";

  internal static class Package
  {
    internal static readonly string Title = "window_title";
    internal static readonly string Version = "application version";
    internal static readonly string MoviePath = "path__linked_movie_path";
  }

  internal static class Video
  {
    internal static readonly string Duration = "movie_duration_seconds";
    internal static readonly string StartTime = "movie_view_start_time";
    internal static readonly string EndTime = "movie_view_end_time";
  }
  internal static class Structure
  {
    internal static readonly string Sets = "rows";
    internal static readonly string Events = "instances";
    internal static readonly string TimelineDrawing = "drawing";
    /// <summary>
    /// Holds the same key text as Event.ImageData.
    /// </summary>
    internal static readonly string InstanceDrawing = "drawing data";
    internal static readonly string Labels = "labels";

  }
  internal static class Drawing
  {
    /// <summary>
    /// Holds the same key as the $objects array that ScCodeWindowPlistReader reads.
    /// </summary>
    internal static readonly string Objects = "$objects";
  }
  internal static class Timings
  {
    internal static readonly string StartTime = "start_time";
    internal static readonly string EndTime = "end_time";
  }

  internal static class Event
  {
    internal static readonly string Title = "row_name";
    internal static readonly string Color = "color";
    internal static readonly string Notes = "instance_note";
    internal static readonly string ImageData = "drawing data";
  }

  internal static class Color
  {
    internal static readonly string Red = "red";
    internal static readonly string Green = "green";
    internal static readonly string Blue = "blue";
  }

  internal static class FileExtensions
  {
    /// <summary>
    /// Extensions are given without a leading dot.
    /// </summary>
    internal static readonly string Metadata = "TLcodes";
    internal static readonly string Package = "SCpkg";
    internal static readonly string AppleVideo = "mov";
  }
  internal static class Folders
  {
    internal static readonly string VideoContent = "MOVIE DATA folder";
  }
}
