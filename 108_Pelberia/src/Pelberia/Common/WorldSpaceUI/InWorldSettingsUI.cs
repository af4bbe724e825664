/*
 * Settings window that, on Init, exposes itself through the static Instance field and then runs
 * the SaveAndOrCloseWindow initialization.
 */
using BelvoTo.ContentSystem;
using BelvoTo.Multiplayer;
using BelvoTo.UiKeyboard;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Setup;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.WorldSpaceUI
{

    public class InWorldSettingsUI : SaveAndOrCloseWindow
    {
        public static InWorldSettingsUI Instance;

        private InWorldSettingsUI _settingsUI;

        public override void Init(IMatchMaker matchMaker, ContentSpaceManager contentSpaceManager, MultiplayerStateManager multiplayerStateManager)
        {
            // Set before base.Init, so the latest initialized window replaces any earlier one.
            Instance = this;
            base.Init(matchMaker, contentSpaceManager, multiplayerStateManager);
        }
    }
}
