namespace TelvaRia.Core.ViewModels.HeatMap
{
    /// <summary>
    /// Represents all view modes available for the multi-game reports.
    /// </summary>
    public enum MGViewType
    {
        Players,
        Defenders,
        PlayTypes,
        ShotList,
        SelectedShotList,

        // The grid names the views use.
        PlayersGrid = Players,
        PickedPlayersGrid = Defenders,
        Shots = ShotList,
        SelectedShots = SelectedShotList
    }
}
