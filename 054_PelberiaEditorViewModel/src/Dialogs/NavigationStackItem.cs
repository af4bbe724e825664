/*
 * Pairs a dialog window with its optional view model, plus a back action, a playback-resume flag
 * and a disposing flag. The constructors reject a null dialog or view model.
 */
using System;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class NavigationStackItem
    {
        public IDialogWindow Dialog { get; }
        public DialogViewModel ViewModel { get; }
        public Action BackAction { get; set; }
        public bool ResumePlayback { get; set; }
        /// <summary>
        /// Only code in the same assembly can set this flag.
        /// </summary>
        public bool IsDisposing { get; internal set; }

        public NavigationStackItem(IDialogWindow dialog)
        {
            Dialog = dialog ?? throw new ArgumentNullException(nameof(dialog));
        }

        public NavigationStackItem(IDialogWindow dialog, DialogViewModel viewModel) : this(dialog)
        {
            ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
        }
    }
}
