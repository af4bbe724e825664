
namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// None is -1, so the first real mode, AddCompareBoth, has the value 0.
    /// </summary>
    public enum VideoCompareMode
    {
        None = -1,
        AddCompareBoth,
        AddCompareToLeft,
        AddCompareToRight
    }
}
