using BelvoTo.Synergy.Shared.WristMenu;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.RemoteSupport;
using Synergy.StateManager;
using Synergy.SynergyAppState;

namespace Pelberia.Common.Setup
{
    /// <summary>
    /// The desktop (PC) in-session menu: the common wrist menu setup, whose menu (the desktop's
    /// tool bar) has its functions from the start and is shown while the user is in a room. Its
    /// beacon buttons place the remote support's beacons (the attention ping stays the attention
    /// ping manager's, which the common setup hands the menu).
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

        protected override void CreateWristMenu(WristMenu wristMenu)
        {
            base.CreateWristMenu(wristMenu);
            var beacons = BeaconManager.SafeInstance;
            if (beacons != null)
            {
                var functions = wristMenu.GetComponent<WristMenuFunctions>();
                beacons.Init(_commonSetup);
                beacons.AddBeaconFunctions(functions);
                if (_commonSetup.AttentionPingManager != null)
                {
                    functions.OnAttentionPing -= beacons.OnAttentionBeaconButtonClicked;
                }
            }
        }

        protected override void DestroyWristMenu(WristMenu wristMenu)
        {
            BeaconManager.SafeInstance?.RemoveBeaconFunctions(wristMenu.GetComponent<WristMenuFunctions>());
            base.DestroyWristMenu(wristMenu);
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
