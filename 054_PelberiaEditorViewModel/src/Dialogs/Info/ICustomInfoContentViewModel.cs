namespace Pelberia.Editor.ViewModel.Dialogs.Info;

/// <summary>
/// Content an info dialog shows below its message; the dialog's view picks the template by the
/// content's type.
/// </summary>
public interface ICustomInfoContentViewModel
{
}
