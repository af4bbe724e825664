namespace Pelberia.Common.Setup
{
    /// <summary>
    /// The setup script of the desktop (PC) start scene: the common setup, which finds the scene's
    /// managers and initialises them in order once the platform is ready; then it starts the
    /// user's flow (the version check, the intro or a saved login).
    /// </summary>
    public class PcSetupScript : CommonSetupScript
    {
        protected override void InitSceneComponents()
        {
            base.InitSceneComponents();
            UserManager.AutoStart();
        }
    }
}
