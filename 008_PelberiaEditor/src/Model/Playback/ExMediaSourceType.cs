/*
 * Names the two kinds of extended media source.
 */
namespace Pelberia.Editor.Model.Playback;

public enum ExMediaSourceType
{
    HyperAsset,
    Uri
}
