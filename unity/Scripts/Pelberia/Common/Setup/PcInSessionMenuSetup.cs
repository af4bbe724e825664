using Synergy.StateManager;
using Synergy.SynergyAppState;

namespace Pelberia.Common.Setup
{
    /// <summary>
    /// The desktop (PC) in-session menu: the common wrist menu setup, whose menu (the desktop's
    /// tool bar) has its functions from the start and is shown while the user is in a room.
    /// </summary>
    public class PcInSessionMenuSetup : CommonWristMenuSetup
    {
        /// <summary>The common setup reads the user's backend settings, which are there once the user has signed in.</summary>
        public override void Initialize(CommonSetupScript commonSetup)
        {
            SynergyStateManager.WaitForSingleton<SynergyBackendUserSettings>(this, () =>
            {
                base.Initialize(commonSetup);
                CreateWristMenu(_wristMenu);
                HideWristMenu();
            });
        }

        protected override void OnJoinedRoom()
        {
            base.OnJoinedRoom();
            ShowWristMenu();
        }

        protected override void OnLeftRoom()
        {
            base.OnLeftRoom();
            HideWristMenu();
        }

        protected override void OnDestroy()
        {
            if (_commonSetup != null)
            {
                // The menu may have gone first when the whole scene goes.
                if (_wristMenu != null)
                {
                    DestroyWristMenu(_wristMenu);
                }
                base.OnDestroy();
            }
        }
    }
}
