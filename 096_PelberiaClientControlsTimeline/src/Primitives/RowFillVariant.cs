/*
 * Names the fill variants a timeline row can be drawn with.
 */
namespace Pelberia.Client.Controls.Timeline.Primitives
{
    public enum RowFillVariant
    {
        Default,
        Dark,
        Light,
        OUTER,
        Perlee,
        Root
    }
}
