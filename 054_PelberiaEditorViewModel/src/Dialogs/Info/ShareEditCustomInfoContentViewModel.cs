/*
 * Gives an info dialog one localized message, read once when the view model is built.
 */
using Pelberia.Editor.ViewModel.Resources;

namespace Pelberia.Editor.ViewModel.Dialogs.Info;

public class ShareEditCustomInfoContentViewModel : ICustomInfoContentViewModel
{
    public string Message { get; }

    public ShareEditCustomInfoContentViewModel()
    {
        Message = Strings.ShareEditInfoMessage;
    }
}
