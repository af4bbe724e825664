using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using Pelberia.Editor.ViewModel.Dialogs;
using ReactiveUI;
using System.Reactive.Disposables;

namespace Pelberia.Editor.View.Dialogs
{
  /// <summary>
  /// Set Options dialog user control  code behind class
  /// </summary>
  public partial class OptionsDialog : DialogBase
  {
    /// <summary>
    /// Constructor initialises component parts and binds commands to view model
    /// </summary>
    public OptionsDialog()
    {
      InitializeComponent();

      this.Opened += (sender, args) =>
      {
        // Resets the flag each time the dialog opens; ViewModel must already be set.
        ViewModel!.ThemeChanged = false;
      };

      this.WhenActivated(d =>
      {
        // Dynamic access resolves _id at runtime, so a view model without that member fails here.
        IdHelper.SetId(this, ((dynamic)ViewModel!)._id);
        // Finds the tab by name among visual descendants, so it must run after activation when the
        // template exists; First throws if no TabItem named PART_OptionsTab is present.
        var optionsTab = this.GetVisualDescendants().OfType<TabItem>().First(x => x.Name == "PART_OptionsTab");
        this.WhenAnyValue(view => view.ViewModel!.Classification.IsClassificationAvailable)
          .Subscribe(isAvailable => optionsTab.IsVisible = isAvailable)
          .DisposeWith(d);
      });
    }

    private void InitializeComponent()
    {
      AvaloniaXamlLoader.Load(this);
    }
  }
}
