namespace Pelberia.Baseball.Controls
{
    /// <summary>
    /// The square of one group of a bullpen session: the group's number, its pitcher and its
    /// number of pitches.
    /// </summary>
    public class BullpenGroupSquareInfo : InningSquareInfo
    {
        protected override string? GetInningText() => Batter.ToString();

        protected override string? GetPlayerText() => AtBat?.Pitcher?.ToString();

        protected override string? GetBatOrderText() => Pitches.ToString();
    }

    /// <summary>
    /// The square of one group of a batting practice session: the group's number, its batter and
    /// its number of pitches.
    /// </summary>
    public class BattingPracticeGroupSquareInfo : InningSquareInfo
    {
        protected override string? GetInningText() => Batter.ToString();

        protected override string? GetBatOrderText() => Pitches.ToString();
    }
}
