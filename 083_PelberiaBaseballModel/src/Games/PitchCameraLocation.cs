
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
        Other
    }
}
