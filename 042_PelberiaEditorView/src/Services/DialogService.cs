/*
 * Maps each dialog view model type to the Avalonia view that shows it, and builds that view when a
 * dialog is requested. The constructor fills the DialogLocator table. GetDialogWindow, the
 * DialogServiceBase override, looks up the view type, creates the view with the view model and
 * gives it the window of its parent dialog, found in the NavigationStack, as owner. Several view
 * models share one view, so such a view must handle each of them.
 */
using System;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls;
using JetBrains.Annotations;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Services;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.Editor.ViewModel.Dialogs.Info;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Reporting;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.TextOverlays;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.View.Views.Dialogs;
using Pelberia.Editor.View.Views.Dialogs.ContentManagement;
using Pelberia.Editor.View.Views.Dialogs.Sharing;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.View.Services
{
    /// <inheritdoc cref="IDialogService"/>
    [UsedImplicitly]
    public class DialogService : DialogServiceBase
    {
        /// <summary>
        /// Registrations run once, at construction, so the table is complete before any dialog is
        /// requested from this instance.
        /// </summary>
        public DialogService(IEventManager eventsManager, IDialogLocator locator,
            IDispatcher dispatcher, IDependencyInjectionContainer container,
            IWindowPositionRepository windowPositionRepository):
                base(eventsManager, locator, dispatcher, container, windowPositionRepository)
        {
            DialogLocator.Register<TaggingTemplateDialogViewModel, TaggingTemplateDialog>();
            // Login and logout both go through the same adapter view.
            DialogLocator.Register<IdentityServerLoginDialogViewModel, IdentityServerDialogAdapter>();
            DialogLocator.Register<IdentityServerLogoutDialogViewModel, IdentityServerDialogAdapter>();
            DialogLocator.Register<AboutDialogViewModel, AboutDialog>();
            DialogLocator.Register<OptionsDialogViewModel, OptionsDialog>();
            DialogLocator.Register<SelectSportDialogViewModel, SelectSportDialog>();
            DialogLocator.Register<AssignHotKeyDialogViewModel, AssignHotKeyDialog>();
            // Two hot key view models share AssignHotKeyDialog. The same sharing happens below for
            // ExportMediaDialog, EnterNameDialog and LivePreviewPlayerDialog, so a change to one
            // of those views affects every view model mapped to it.
            DialogLocator.Register<AssignNonActionHotkeyDialogViewModel, AssignHotKeyDialog>();
            DialogLocator.Register<ExportEditDialogViewModel, ExportEditDialog>();
            DialogLocator.Register<ExportMediaDialogViewModel, ExportMediaDialog>();
            DialogLocator.Register<ExportMatrixCsvDialogViewModel, ExportMediaDialog>();
            DialogLocator.Register<ExportTaggingTemplatesDialogViewModel, ExportMediaDialog>();
            DialogLocator.Register<SaveAsCustomEditDialogViewModel, JobProgressWindowDialog>();
            DialogLocator.Register<AutoTitleDialogViewModel, AutoTitleDialog>();
            DialogLocator.Register<DeletePublishedTimelineDialogViewModel, DeletePublishedTimelineDialog>();
            DialogLocator.Register<EnterNameDialogViewModel, EnterNameDialog>();
            DialogLocator.Register<EnterEditNameViewModel, EnterNameDialog>();
            DialogLocator.Register<EnterFolderNameDialogViewModel, EnterNameDialog>();
            DialogLocator.Register<EnterTemplateNameDialogViewModel, EnterNameDialog>();
            DialogLocator.Register<EnterUserTagNameDialogViewModel, EnterUserTagNameDialog>();
            DialogLocator.Register<CreateLiveCaptureEditDialogViewModel, CreateLiveCaptureEditDialog>();
            DialogLocator.Register<CreateImportEditDialogViewModel, CreateImportEditDialog>();
            DialogLocator.Register<ImportMediaDialogViewModel, ImportMediaDialog>();
            DialogLocator.Register<SelectTagDefinitionsDialogViewModel, SelectTagDefinitionsDialog>();
            DialogLocator.Register<SelectTeamMembersDialogViewModel, SelectTeamMembersDialog>();
            DialogLocator.Register<SelectTimelineSegmentDialogViewModel, SelectTimelineSegmentDialog>();
            DialogLocator.Register<ImportSlideDialogViewModel, ImportSlideDialog>();
            DialogLocator.Register<AddTextOverlayDialogViewModel, AddTextOverlayDialog>();
            DialogLocator.Register<MessageBoxViewModel, MessageBox>();
            DialogLocator.Register<ShareURLDialogViewModel, ShareURLDialog>();
            // The file and folder pickers map to the presenter classes in this folder. These open
            // the platform storage picker and write the result back to the view model.
            DialogLocator.Register<OpenFileDialogViewModel, OpenFileDialogPresenter>();
            DialogLocator.Register<SaveFileDialogViewModel, SaveFileDialogPresenter>();
            DialogLocator.Register<OpenFolderDialogViewModel, OpenFolderDialogPresenter>();
            DialogLocator.Register<TextOverlayMenuDialogViewModel, TextOverlayMenuWindow>();
            DialogLocator.Register<PlayerDialogViewModel, PlayerDialog>();
            DialogLocator.Register<EditPaneDialogViewModel, EditPaneDialog>();
            DialogLocator.Register<AssetLivePreviewPlayerDialogViewModel, LivePreviewPlayerDialog>();
            DialogLocator.Register<UrlLivePreviewPlayerDialogViewModel, LivePreviewPlayerDialog>();
            DialogLocator.Register<GameSelectionViewModel, GameSelection>();
            DialogLocator.Register<LocalCaptureStartViewModel, LocalCaptureStartDialog>();
            DialogLocator.Register<TaggingPropertiesDockableDialogViewModel, TaggingPropertiesWindow>();
            DialogLocator.Register<ReportPreviewDialogViewModel, ReportPreviewDialog>();
            DialogLocator.Register<InfoDialogViewModel, InfoDialog>();
            DialogLocator.Register<AnnouncementDialogViewModel, AnnouncementDialog>();
            DialogLocator.Register<PublishToTeamSiteDialogViewModel, PublishToTeamSiteDialog>();
            DialogLocator.Register<SacsCaptureDialogViewModel, SacsCaptureDialog>();
            DialogLocator.Register<CreateEditWithSelectionDialogViewModel, CreateEditWithSelectionDialog>();
            DialogLocator.Register<ProgressDialogViewModel, ProgressDialog>();
            DialogLocator.Register<CommonUndockedPanelDialogViewModel, CommonUndockedDialog>();
        }

        /// <inheritdoc cref="DialogServiceBase.GetDialogWindow{TViewModel}"/>
        protected override IDialogWindow GetDialogWindow<TViewModel>(TViewModel viewModel, DialogViewModel? parentDialog)
        {
            // A type that does not implement IDialogWindow ends in the NotSupportedException
            // below. This includes a null type, for which IsAssignableFrom returns false.
            var dialogType = DialogLocator.GetDialogType(viewModel);

            if (typeof(IDialogWindow).IsAssignableFrom(dialogType))
            {
                // Activator passes the view model as the only constructor argument. Every
                // registered view therefore needs a public constructor that accepts that view
                // model type; otherwise creation fails with MissingMethodException.
                var dialog = (IDialogWindow)Activator.CreateInstance(dialogType, viewModel);
                // The data context is also set after construction, so the view has it even when
                // its constructor does not set it.
                dialog.SetDataContext(viewModel);

                if (dialog is AbstractWindow win)
                {
                    // Only AbstractWindow views receive an owner. With no parent dialog, or no
                    // matching stack entry, the owner is null.
                    win.DesiredOwner = GetParentDialog(parentDialog);
                }

                return dialog;
            }

            throw new NotSupportedException($"Only dialogs of type {typeof(IDialogWindow)} are supported.");
        }

        private Window? GetParentDialog(DialogViewModel? parentViewModel)
        {
            // Finds the NavigationStack entry whose ViewModel is the given parent and returns its
            // dialog if that is a Window. A dialog that is not a Window, or no match, yields null.
            return NavigationStack.GetItem(x => x.ViewModel == parentViewModel)?.Dialog as Window;
        }
    }
}
