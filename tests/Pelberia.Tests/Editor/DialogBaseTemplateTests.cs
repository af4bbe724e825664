/*
 * Shows a real EnterUserTagNameDialog under the Avalonia headless platform and searches its visual
 * tree for the category label and the visible OK and Cancel buttons. The dialog needs the editor
 * panel resources merged into the application and a dependency container holding the MVVM and
 * event managers. The test installs both first, and the finally block puts back the previous
 * container and removes the resources, so other tests in the same application are not affected.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.VisualTree;
using Pelberia.Editor;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Events.Reactive;
using Pelberia.Editor.Infrastructure.Mvvm.Reactive;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.View.Views.Dialogs.ContentManagement;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;

namespace Pelberia.Tests.Editor;

public class DialogBaseTemplateTests
{
    // A dialog shows its content over the OK/Cancel row its ActionButtonsTemplate presents for its view model.
    [AvaloniaFact]
    public void A_dialog_shows_its_content_and_its_action_buttons_row()
    {
        var resources = new ResourceInclude(new Uri("avares://Pelberia"))
        {
            Source = new Uri("avares://Pelberia/034_PelberiaThemesAvalonia/src/Themes/EditorPanelResources.axaml")
        };
        var container = new SplatDependencyInjectionContainer();
        container.RegisterSingleton<IMvvmManager, ReactiveMvvmManager>();
        container.RegisterSingleton<IEventManager, ReactiveEventManager>();
        var previous = DependencyResolver.Container;
        DependencyResolver.Container = container;
        Application.Current!.Resources.MergedDictionaries.Add(resources);
        try
        {
            var viewModel = new EnterUserTagNameDialogViewModel("Tag", "Pitch", "Fastball", null,
                new InfrastructureBroker(container), new AppBroker(container));
            var dialog = new EnterUserTagNameDialog { DataContext = viewModel };
            // Show applies the templates, so the visual descendants read below exist only after
            // this call.
            dialog.Show();

            var shown = dialog.GetVisualDescendants().ToList();
            Assert.Contains(shown.OfType<TextBlock>(), t => t.Text == "Category:");
            // Buttons that are not effectively visible are left out, and only string contents are
            // compared, in tree order.
            Assert.Equal(["OK", "Cancel"], shown.OfType<Button>().Where(b => b.IsEffectivelyVisible).Select(b => b.Content).OfType<string>());
            dialog.Close();
        }
        finally
        {
            Application.Current.Resources.MergedDictionaries.Remove(resources);
            DependencyResolver.Container = previous;
        }
    }
}
