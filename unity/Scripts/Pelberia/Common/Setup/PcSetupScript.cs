namespace Pelberia.Common.Setup
{
    /// <summary>
    /// The setup script of the desktop (PC) start scene: the common setup, which finds the scene's
    /// managers and initialises them in order once the platform is ready; then it starts the
    /// user's flow (the version check, the intro or a saved login). The desktop anchors no space to the
    /// room, so it publishes the alignment state as it starts (disabled, without QR camera access).
    /// </summary>
    public class PcSetupScript : CommonSetupScript
    {
        protected override void InitSceneComponents()
        {
            base.InitSceneComponents();
            new Synergy.SynergyAppState.AnchorAlignmentState().Publish();
            UserManager.AutoStart();
        }
    }
}
