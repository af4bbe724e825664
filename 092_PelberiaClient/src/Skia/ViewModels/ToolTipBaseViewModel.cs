/*
 * Declares an empty abstract base from which tooltip view models derive.
 */
namespace Pelberia.Client.Skia.ViewModels;

public abstract class ToolTipBaseViewModel
{
}
