/*
 * Lists video file formats such as Mp4 and Hls, with Unknown at zero.
 */
namespace LanvaLix.Baseball.Consolidated.Source;

public enum VideoFileType
{
    Unknown = 0,
    Mp4 = 1,
    Hls = 2,
    HyperAsset = 3
}
