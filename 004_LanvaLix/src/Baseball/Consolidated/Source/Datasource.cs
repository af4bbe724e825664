namespace LanvaLix.Baseball.Consolidated.Source
{
    /// <summary>
    /// Numbering starts at 1, so default(Datasource) = 0 matches no source.
    /// </summary>
    public enum Datasource
    {
        Pelberia = 1,
        Mlbam = 2,
        Trackman = 3,
        Stats = 4,
        InsideEdge = 5,
        Bis = 6,
        Bats = 7,
        UserOrg = 8,
        CollegeSplits = 9,
        BestView = 10,
        VideoAnalysis = 11,
        Charts643 = 12,
        PelberiaPitchCharts = 13, // 	Pitches logged manually from Pelberia private pitch charts
        Rapsodo = 14, //Rapsodo metrics provided by partners
        PelberiaPitchChartsAway = 15,
        PelberiaPitchChartsHome = 16,
        HawkEye = 17,
        Master = 18,

        // Events logged in practice sessions, named by the practice session data service.
        PracticeEvent = 19,

        // Named by the data builders and converters of 077.
        BaseballBattingTraining = 20,
        BaseballCollegiateAsaAwayGame = 21,
        BaseballCollegiateAsaGame = 22,
        BaseballCollegiateAsaHomeGame = 23,
        BaseballCollegiateSynergyAwayGame = 24,
        BaseballCollegiateSynergyHomeGame = 25,
        BaseballFielding = 26,
        BaseballHomeAssociationGame = 27,
        BaseballHomeAssociationTraining = 28,
        BaseballPitchingTraining = 29,
        BaseballSimulatedGame = 30,
        Pitchf = 31
    }
}
