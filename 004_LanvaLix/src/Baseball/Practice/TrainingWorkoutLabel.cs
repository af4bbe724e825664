namespace LanvaLix.Baseball.Practice
{
    /// <summary>
    /// A named workout label and the group it belongs to.
    /// </summary>
    public class TrainingWorkoutLabel : ApiEntity
    {
        public string Name { get; set; }
        public string GroupName { get; set; }
    }
}
