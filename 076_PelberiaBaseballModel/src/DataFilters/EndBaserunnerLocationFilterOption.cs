namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents where a baserunner finished a play.
    /// </summary>
    public enum EndBaserunnerLocationFilterOption : int
    {
        /// <summary>
        /// No zero member; bases map to 1–4, so a default value matches nothing.
        /// </summary>
        FirstBase = 1,
        SecondBase = 2,
        ThirdBase = 3,
        Home = 4,
        AllSafe = 5,
        AllOuts = 6
    }
}
