/*
 * Describes a modal dialog for picking a folder, flagged as native, with the chosen path kept in
 * SelectedFolder.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class OpenFolderDialogViewModel : DialogViewModel
{
  /// <summary>
  /// A plain auto-property, so setting it raises no change notification.
  /// </summary>
  public string SelectedFolder { get; set; }

  public OpenFolderDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker) : base(infrastructureBroker, appBroker)
  {
    IsModal = true;
    IsNative = true;
  }
}
