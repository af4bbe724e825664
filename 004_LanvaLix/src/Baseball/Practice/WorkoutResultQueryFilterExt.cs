namespace LanvaLix.Baseball.Practice
{
    /// <summary>
    /// What to filter training workout results by.
    /// </summary>
    public class WorkoutResultQueryFilterExt
    {
    }
}
