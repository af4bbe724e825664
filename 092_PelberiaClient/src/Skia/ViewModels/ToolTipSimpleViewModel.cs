/*
 * Tooltip view model that carries a single settable Text string.
 */
namespace Pelberia.Client.Skia.ViewModels;

public class ToolTipSimpleViewModel : ToolTipBaseViewModel
{
    public string Text { get; set; }
}
