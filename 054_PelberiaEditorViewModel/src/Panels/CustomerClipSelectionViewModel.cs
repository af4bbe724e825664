/*
 * Pairs a title with a sequence of clip rows, both fixed at construction.
 */
using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel.Panels;

public class CustomerClipSelectionViewModel
{
  public IEnumerable<CustomerClipRowBaseViewModel> Clips { get; }
  public string Title { get; }

  internal CustomerClipSelectionViewModel(string title, IEnumerable<CustomerClipRowBaseViewModel> clips)
  {
    Title = title;
    Clips = clips;
  }
}
