namespace Pelberia.Baseball.DataContracts.Baseball.Practice
{
    /// <summary>
    /// GroupName is free text, so labels group by matching strings.
    /// </summary>
    public class TrainingWorkoutLabel : ApiEntity
    {
        public string Name { get; set; }
        public string GroupName { get; set; }
    }
}
