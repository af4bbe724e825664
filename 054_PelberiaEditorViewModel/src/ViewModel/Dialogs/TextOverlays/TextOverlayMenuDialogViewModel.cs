/*
 * Hosts a text overlay menu in its own window while that menu is undocked. The constructor marks
 * the menu undocked and forwards the menu's bring-to-front and close requests to this window. It
 * then picks the parent window from the player placement. Closing marks the menu docked again.
 * Window position is stored per menu kind, and a second dialog for the same kind counts as a
 * duplicate in navigation.
 */
using System;
using ReactiveUI;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Pelberia.Client;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.Services;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.TextOverlays
{
    /// <summary>
    /// View model reprezentující dialog pro text overlay menu.
    /// Umožňuje zpětně vazebně propojit hlavní dialogové okno s potřebami jednotlivých prvků v editačních menu.
    /// </summary>
    public class TextOverlayMenuDialogViewModel : WindowViewModel
    {
        public override WindowPersistenceMode PersistenceMode => WindowPersistenceMode.Position;

        /// <summary>
        /// Including Kind in the key lets each menu kind remember its own window position.
        /// </summary>
        public override string WindowPersistenceName => $"TextOverlayMenu_{Menu.Kind}";

        public TextOverlayMenuViewModel Menu { get; }

        private readonly IMediaPlayerPlacementService _playerPositionService;

        public TextOverlayMenuDialogViewModel(TextOverlayMenuViewModel menu, InfrastructureBroker infrastructureBroker, AppBroker appBroker, IMediaPlayerPlacementService playerPositionService) : base(infrastructureBroker, appBroker)
        {
            _playerPositionService = playerPositionService;
            Menu = menu;
            Menu.IsUndocked = true;

            Observable.FromEventPattern(
                    h => Menu.BringUndockedWindowToFrontRequested += h,
                    h => Menu.BringUndockedWindowToFrontRequested -= h)
                .Subscribe(_ => BringToFrontRequest())
                .DisposeWith(Disposables);

            // SubscribeAsync is used because Close runs asynchronously.
            Observable.FromEventPattern(
                    h => Menu.CloseUndockedWindowRequested += h,
                    h => Menu.CloseUndockedWindowRequested -= h)
                .SubscribeAsync(_ => Close())
                .DisposeWith(Disposables);

            // Runs after the event wiring. It reads the current player placement to choose the
            // parent.
            InitializeParentWindow();
        }

      
        public override Task<bool> GetClosingTask()
        {
            // The menu is marked docked before the base closing task is obtained, whatever that
            // task later returns.
            Menu.IsUndocked = false;
            return base.GetClosingTask();
        }

        public override bool IsDuplicateInNavigation(DialogViewModel dialog)
        {
            return dialog is TextOverlayMenuDialogViewModel menu && menu.Menu.Kind == Menu.Kind;
        }

        /// <summary>
        /// Nastaví rodiče podle toho, kam je přidán přehrávač v aplikaci.
        /// </summary>
        private void InitializeParentWindow()
        {
            // A docked player puts the menu under the main window; otherwise it goes under the
            // player dialog.
            Parent = _playerPositionService.Position.IsDocked
                ? DependencyResolver.Get<MainWindowViewModel>()
                : DependencyResolver.Get<PlayerDialogViewModel>();

            // Vždy se zavřít, pokud je změněno umístění přehrávače, jelikož to mění i strukturu menu, a display properties neřeší.
            Observable.FromEvent(
                    h => _playerPositionService.PlacementChanged += h,
                    h => _playerPositionService.PlacementChanged -= h)
                .Subscribe(_ =>
                {
                    // The parent is cleared before closing, so the window no longer refers to a
                    // parent whose placement has changed.
                    Parent = null;
                    Close();
                })
                .DisposeWith(Disposables);
        }
    }
}
