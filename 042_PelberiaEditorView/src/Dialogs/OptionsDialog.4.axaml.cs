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
        this.Bind(ViewModel, model => model.Classification.IsClassificationAvailable, view => view.GetVisualDescendants().OfType<TabItem>().First(x => x.Name == "PART_OptionsTab").IsVisible).DisposeWith(d);
      });
    }

    private void InitializeComponent()
    {
      AvaloniaXamlLoader.Load(this);
    }
  }
}
