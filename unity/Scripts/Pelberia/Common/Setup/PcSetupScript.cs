namespace Pelberia.Common.Setup
{
    /// <summary>
    /// The setup script of the desktop (PC) start scene: the common setup, which finds the scene's
    /// managers and initialises them in order once the platform is ready.
    /// </summary>
    public class PcSetupScript : CommonSetupScript
    {
    }
}
