/*
 * View for the tag authors filter, typed to its view model; the constructor only loads the XAML.
 */
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters.TagAuthors;
using Pelberia.Views;

namespace TelvaRia.App.Views.Filters;

public partial class TagAuthorsFilterView : NavigationViewBase<TagAuthorsFilterViewModel>
{
    public TagAuthorsFilterView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
