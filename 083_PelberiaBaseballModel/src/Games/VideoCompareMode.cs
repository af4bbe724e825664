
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
        AddCompareToRight,
        // Named by the side-by-side video view model (075): the compare opened from a single game's at-bat.
        SingleGame
    }
}
