/*
 * A pitch group holding wrapped at-bat events of type IAtBatEventEx.
 */
namespace Pelberia.Baseball.Core.UIModel
{
    public class PitchGroup : PitchGroupBase<IAtBatEventEx>
    {
    }
}
