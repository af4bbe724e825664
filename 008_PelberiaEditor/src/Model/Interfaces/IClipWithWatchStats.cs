/*
 * A clip whose watched percentage is stored only when that percentage is supported.
 */
namespace Pelberia.Editor.Model.Interfaces;

public interface IClipWithWatchStats
{
    string Id { get; }

    uint? WatchedPercent { get; set; }
    bool IsWatchedPercentSupported { get; set; }
}
