namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// The kind and format version of an imported pitch-tracking or chart file.
    /// </summary>
    public enum FileTypeVersion
    {
        Unknown,
        TrackManV2,
        TrackManV3,
        TrackManPortable,
        Charts643,
        HawkEye,
        Yakkertech,
        FlightScope,
        PelberiaPitchCharts,
        PitchTrax1,
        PitchTrax2,
        GT1,
        GT1Live,
        GT2,
        GT2Live,
        GT3,
        GT3Live,
        Gambit,
        IntakeForm,
        SC2004,
    }
}
