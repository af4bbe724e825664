
namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// NotSet is the zero default. Other covers any position not listed.
    /// </summary>
    public enum PitchCameraLocation
    {
        NotSet,
        CenterField,
        LowHome,
        HighHome,
        Overhead,
        SideView,
        Other,

        // Named by the games data service of 003: the default when no tracker was loaded.
        Left = 7,
    }
}
