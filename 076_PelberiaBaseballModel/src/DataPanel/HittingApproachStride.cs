/*
 * Stride choice for the hitting approach; Unknown is 0, so it is the default.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum HittingApproachStride
{
    Unknown,
    Stride,
    NoStride,
}
