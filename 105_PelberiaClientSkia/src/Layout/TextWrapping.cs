/*
 * Whether text stays on one line or wraps onto several lines.
 */
namespace Pelberia.Client.Skia.Layout;

public enum TextWrapping
{
    NoWrap,
    Wrap
}
