/*
 * Trimming range whose Type marks it as an inner trim, a cut or a sequence. The parameterless
 * constructor leaves Type at InnerTrim.
 */
namespace Pelberia.Editor.Model.Playback;

public class PlayRangeTrimming : TrimmingBase
{
    public PlayRangeTrimming()
    {
    }

    public PlayRangeTrimming(RangeType type)
    {
        Type = type;
    }

    public RangeType Type { get; set; }

    public enum RangeType
    {
        InnerTrim,

        Cut,
        Sequence
    }
}
