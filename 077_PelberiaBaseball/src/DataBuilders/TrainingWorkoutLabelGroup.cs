namespace Pelberia.Baseball.DataBuilders {
    /// <summary>
    /// Members carry implicit values 0 through 6; reordering or inserting changes stored or
    /// serialized numbers.
    /// </summary>
    public enum TrainingWorkoutLabelGroup
    {
        Pitching,
        Hitting,
        Fielding,
        Baserunning,
        Catching,
        Custom,
        EntityCustomTags,

        // The group of a name no member has (GetTrainingWorkoutLabelGroup).
        Other
    }
}
