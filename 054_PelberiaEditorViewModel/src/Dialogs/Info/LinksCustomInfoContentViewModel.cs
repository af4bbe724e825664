/*
 * Builds the text for an info dialog about tagging links. Top and bottom paragraphs come straight
 * from localized resources, and three paragraphs each fill a format placeholder with a mouse
 * gesture whose key names depend on the platform.
 */
using Pelberia.Client;
using Pelberia.Editor.ViewModel.Resources;

namespace Pelberia.Editor.ViewModel.Dialogs.Info;

public class LinksCustomInfoContentViewModel : ICustomInfoContentViewModel
{
    public string TopPart { get; }
    public string BottomPart { get; }
    
    public string ActivationLinkPart { get; }
    public string DeactivationLinkPart { get; }
    public string ExclusiveLinkPart { get; }
    
    public LinksCustomInfoContentViewModel()
    {
        // When IsOsx is true the keys read Control and Option, otherwise Ctrl and Alt, so
        // activation becomes "Control+Option+click and drag" or "Ctrl+Alt+click and drag".
        string ctrl = PlatformHelper.IsOsx ? "Control" : "Ctrl";
        string alt = PlatformHelper.IsOsx ? "Option" : "Alt";

        TopPart = Strings.TaggingLinksInfoDialogTopPart;
        BottomPart = Strings.TaggingLinksInfoDialogBottomPart;
        
        ActivationLinkPart =
            string.Format(Strings.TaggingLinksInfoDialogActivationLinkPart_Format, $"{ctrl}+{alt}+click and drag");
        DeactivationLinkPart =
            string.Format(Strings.TaggingLinksInfoDialogDeactivationLinkPart_Format, $"{ctrl}+Shift+click and drag");
        ExclusiveLinkPart =
            string.Format(Strings.TaggingLinksInfoDialogExclusiveLinkPart_Format, $"{ctrl}+click and drag");
    }
}
