namespace LanvaLix.Baseball.Practice
{
    /// <summary>
    /// What to search practice sessions by.
    /// </summary>
    public class SearchPracticeSessionParams
    {
    }
}
