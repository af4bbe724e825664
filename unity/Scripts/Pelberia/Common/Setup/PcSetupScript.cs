namespace Pelberia.Common.Setup
{
    /// <summary>
    /// The setup script of the desktop (PC) start scene: the common setup, which finds the scene's
    /// managers and initialises them in order once the platform is ready; then it starts the
    /// user's flow (the version check, the intro or a saved login, or the automatic test a "runtest" argument asks for). The desktop anchors no space to the
    /// room, so it publishes the alignment state as it starts (disabled, without QR camera access).
    /// </summary>
    public class PcSetupScript : CommonSetupScript
    {
        protected override void InitSceneComponents()
        {
            base.InitSceneComponents();
            new Synergy.SynergyAppState.AnchorAlignmentState().Publish();
            // A "runtest" argument starts the build machine's automatic test (the entry point keeps its arguments) in
            // place of the user's sign-in.
            Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.SynergyUserState>().AutoTestMode
                .Set(BelvoTo.Utilities.MonoSingleton<BelvoTo.Synergy.Shared.DeepLink.SpecialStateEntryPoint>.Instance.CheckForAutoTestParams());
            UserManager.AutoStart();
        }
    }
}
