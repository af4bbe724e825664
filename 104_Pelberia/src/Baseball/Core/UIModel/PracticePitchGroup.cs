/*
 * A pitch group holding practice pitch wrappers of type IPracticeAtBatEventEx.
 */
namespace Pelberia.Baseball.Core.UIModel
{
    public class PracticePitchGroup : PitchGroupBase<IPracticeAtBatEventEx>
    {

    }
}
