using Pelberia.Baseball.Model.Practice;

namespace Pelberia.Baseball.Model.DataFilters;

public static partial class DataFilterExtensions
{
    /// <summary>
    /// True when the screen shows practice sessions and the session is of one of the given types,
    /// which the calling filter leaves out.
    /// </summary>
    public static bool IsPracticeSessionFiltered(this DataFilterMode mode, PracticeSessionType sessionType, params PracticeSessionType[] excludedTypes)
        => mode == DataFilterMode.MultiPractice && excludedTypes.Contains(sessionType);
}
