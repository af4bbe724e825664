/*
 * Init-only holder that pairs a slide layout template item with its thumbnail path and a remove
 * command supplied by its creator.
 */
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.ViewModel.Abstract;
using ReactiveUI;
using System.Reactive;

namespace Pelberia.Editor.ViewModel.Dialogs
{
  public class SlideLayoutTemplateItemViewModel : ReactiveViewModel
  {
    public SlideLayoutTemplateItem SlideLayoutTemplateItem { get; init; }

    public string ThumbnailPath { get; init; }

    public ReactiveCommand<Unit, Unit> RemoveCommand { get; init; }
  }
}
