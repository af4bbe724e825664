/*
 * Resets the user's hotkey layout to the defaults and offers a prompt telling the user about the
 * change. DefaultHotkeysReset builds a layout holding only the default actions, merges it into the
 * service's current layout, removes the actions the defaults lack and reorders the rest to match.
 * ResetDefaultHotkeysInternalIntervention shows a Markdown message box with three buttons and, on
 * "Go to Hotkeys", raises an event that opens the options dialog.
 */
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Serilog;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Services.Configuration
{
    internal static class DefaultHotkeysReset
    {
        internal static AppActionLayout CreateDefaultLayout(AppActionLayout defaultAppActions)
        {
            // Starting from an empty layout means the result holds the default actions and nothing
            // else.
            var defaultLayout = new EmptyAppActionLayout();
            defaultLayout.AddOrUpdate(defaultAppActions);
            return defaultLayout;
        }

        internal static void ApplyTo(IAppActionService appActionService, AppActionLayout defaultLayout)
        {
            var userLayout = appActionService.Actions;
            // Merging first lets the defaults overwrite entries the user changed, before extra
            // entries are removed.
            userLayout.AddOrUpdate(defaultLayout);

            // remove any actions (i.e. user hotkeys) not in the default layout
            foreach (var action in userLayout.ToList())
            {
                if (defaultLayout.Get(action.ActionKey) == null)
                {
                    userLayout.Remove(action.ActionKey);
                }
            }

            // sort in the same order as the default layout
            userLayout.Sort(defaultLayout);
        }
    }

    public class ResetDefaultHotkeysInternalIntervention : IInternalIntervention
    {
		private const string Title = "Synergy Editor";
		private const string GoToHotkeys = "Go to Hotkeys";
		private const string Later = "Remind me later";
		private const string Cancel = "Cancel";

		private const string Message =
			"""
            We've merged Single Key and Combo Key hotkey defaults into a single set of defaults.

            To use the new defaults, click the **Reset** button on the right.

            ![](options_hotkeys_reset.png)

            If you have any personalizations, be sure to reinstall those before saving.
            """;

        /// <summary>
        /// The dialog result is an index into this array, so the order must match the button
        /// constants compared in Execute.
        /// </summary>
        private static readonly string[] Buttons = { GoToHotkeys, Later, Cancel };

        private readonly IDialogService _dialogService;
		private readonly IEventManager _eventManager;

        public InternalInterventionKind Kind => InternalInterventionKind.ResetDefaultHotkeys;

        public ResetDefaultHotkeysInternalIntervention(IDialogService dialogService, IEventManager eventManager)
        {
            _dialogService = dialogService;
			_eventManager = eventManager;
        }

        public async Task<bool> Execute()
		{
            Log.Logger.Debug("Internal intervention {Kind}", Kind);

			// The result is a nullable button index; it has no value when the box is closed
			// without picking a button.
			var res = await _dialogService.MessageBoxAsync(Title, Message, Buttons, null, true, true, false, null, null, MessageContentFormat.Markdown);

            // Returns false only for "Remind me later" or no choice; "Go to Hotkeys" and "Cancel"
            // both return true.
            if (!res.HasValue || Buttons[res.Value] == Later)
            {
                Log.Logger.Information("Internal intervention {Kind}: user chose Later", Kind);
                return false;
            }

            if (Buttons[res.Value] == GoToHotkeys)
			{
                Log.Logger.Information("Internal intervention {Kind}: user chose Go to Hotkeys", Kind);
                OpenOptionsHotkeysTab();
                return true;
            }

            Log.Logger.Information("Internal intervention {Kind}: user chose Cancel", Kind);
            return true;
        }

        private void OpenOptionsHotkeysTab()
		{
            _eventManager.Raise<OpenOptionsEvent, OpenOptionsEventArgs>(new OpenOptionsEventArgs
            {
                SelectedTabIndex = 1
            });
        }
    }
}
