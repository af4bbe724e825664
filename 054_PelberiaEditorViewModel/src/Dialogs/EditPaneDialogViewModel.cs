/*
 * Wraps a dynamic pane in an undocked dialog and mirrors the pane's state onto it. The pane's edit
 * title becomes the window title, its title-changed command is exposed again here, and a marker
 * shows its function key. The pin state is mapped from the layout options onto IsEditPinned. Every
 * subscription is tied to Disposables.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.Services;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public partial class EditPaneDialogViewModel : UndockedPanelDialogViewModel<DynamicPaneViewModel>
    {
        [Reactive]
        public partial ReactiveCommand<string, Unit> TitleChangedCommand { get; private set; }

        [Reactive]
        public partial string Marker { get; private set; }

        public string EditId { get; }

        public EditPaneDialogViewModel(string paneId,
            string editId,
            DynamicPaneViewModel viewModel,
            InfrastructureBroker infrastructureBroker,
            AppBroker appBroker,
            LayoutOptionsViewModel layoutOptions,
            IPaneService paneService)
            : base(paneId, viewModel, infrastructureBroker, appBroker, paneService)
        {
            EditId = editId;

            this.WhenAnyValue(v => v.ViewModel.EditTitle)
                .Subscribe(t => Title = t)
                .DisposeWith(Disposables);

            // Copying the command into a reactive property lets the view bind to it on this dialog
            // and pick up a new command when the pane replaces its own.
            this.WhenAnyValue(v => v.ViewModel.TitleChangedCommand)
                .Subscribe(c => TitleChangedCommand = c)
                .DisposeWith(Disposables);

            this.WhenAnyValue(x => x.ViewModel.PlaylistType, x => x.ViewModel.FunctionKey)
                .Subscribe(values =>
                {
                    var (playlistType, functionKey) = values;
                    // The marker is the function key's text only for a non-transient playlist
                    // whose key is not NoAction. A transient playlist or NoAction gives an empty
                    // marker.
                    Marker = !playlistType.IsTransient && functionKey != ActionKeys.NoAction
                        ? $"{functionKey}" : string.Empty;
                })
                .DisposeWith(Disposables);

            layoutOptions.MapIsPinnedTo(this, x => x.IsEditPinned)
                .DisposeWith(Disposables);
        }

        public override bool IsDuplicateInNavigation(DialogViewModel dialog)
        {
            // Duplicates are judged by reference only, so two dialogs for the same pane are
            // treated as distinct in navigation.
            return ReferenceEquals(this, dialog);
        }
    }
}
