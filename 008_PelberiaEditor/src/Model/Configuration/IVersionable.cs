/*
 * Exposes the stored and latest version numbers and a call that presets the latest.
 */
namespace Pelberia.Editor.Model.Configuration;

public interface IVersionable
{
    ushort LatestVersion { get; }

    ushort Version { get; }

    void PresetLatestVersion();
}
