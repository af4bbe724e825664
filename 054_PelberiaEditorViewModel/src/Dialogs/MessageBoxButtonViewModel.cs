/*
 * Describes one message box button: its label, whether it is the default or the cancel button, the
 * command it runs and the integer result it reports. Each property raises change notification only
 * when the new value differs.
 */
using System.Windows.Input;
using ReactiveUI;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class MessageBoxButtonViewModel : ReactiveObject
{
  private string _name;
  private bool _isDefault;
  private bool _isCancel;
  private ICommand _command;
  private int _dialogResult;

  public string Name
  {
    get => _name;
    set => this.RaiseAndSetIfChanged(ref _name, value);
  }
  public bool IsDefault
  {
    get => _isDefault;
    set => this.RaiseAndSetIfChanged(ref _isDefault, value);
  }
  public bool IsCancel
  {
    get => _isCancel;
    set => this.RaiseAndSetIfChanged(ref _isCancel, value);
  }
  public ICommand Command
  {
    get => _command;
    set => this.RaiseAndSetIfChanged(ref _command, value);
  }
  public int DialogResult
  {
    get => _dialogResult;
    set => this.RaiseAndSetIfChanged(ref _dialogResult, value);
  }
}
