/*
 * Placeholder shown when there are no reports: four direct properties carry the message text, the
 * clear-filters command and its label, and whether that action is visible, so the markup can bind
 * them.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace TelvaRia.App.Views;

public class NoReportsPlaceholderView : UserControl
{
    public NoReportsPlaceholderView()
    {
        InitializeComponent();

        // The backing field starts false, so the constructor makes the clear-filters action
        // visible by default, matching the property's unset value of true.
        IsClearFiltersVisible = true;
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// Each direct property reads and writes its backing field through these lambdas; SetAndRaise
    /// stores a new value and raises the change only when it differs from the current one.
    /// </summary>
    public static readonly DirectProperty<NoReportsPlaceholderView, string> NoDataTextProperty =
      AvaloniaProperty.RegisterDirect<NoReportsPlaceholderView, string>(nameof(NoDataText),
        c => c.NoDataText, (c, v) => c.NoDataText = v);

    public static readonly DirectProperty<NoReportsPlaceholderView, bool> IsClearFiltersVisibleProperty =
      AvaloniaProperty.RegisterDirect<NoReportsPlaceholderView, bool>(nameof(IsClearFiltersVisible),
        c => c.IsClearFiltersVisible, (c, v) => c.IsClearFiltersVisible = v, unsetValue: true);

    public static readonly DirectProperty<NoReportsPlaceholderView, ICommand> ClearFiltersCommandProperty =
      AvaloniaProperty.RegisterDirect<NoReportsPlaceholderView, ICommand>(nameof(ClearFiltersCommand),
        c => c.ClearFiltersCommand, (c, v) => c.ClearFiltersCommand = v);

    public static readonly DirectProperty<NoReportsPlaceholderView, string> ClearFiltersTextProperty =
      AvaloniaProperty.RegisterDirect<NoReportsPlaceholderView, string>(nameof(ClearFiltersText),
        c => c.ClearFiltersText, (c, v) => c.ClearFiltersText = v);

    bool _isClearFiltersVisible;
    string _noDataText;
    public string NoDataText
    {
        get => _noDataText;
        set => SetAndRaise(NoDataTextProperty, ref _noDataText, value);
    }

    public bool IsClearFiltersVisible
    {
        get => _isClearFiltersVisible;
        set => SetAndRaise(IsClearFiltersVisibleProperty, ref _isClearFiltersVisible, value);
    }

    ICommand _clearFiltersCommand;
    public ICommand ClearFiltersCommand
    {
        get => _clearFiltersCommand;
        set => SetAndRaise(ClearFiltersCommandProperty, ref _clearFiltersCommand, value);
    }

    string _clearFiltersText;
    public string ClearFiltersText
    {
        get => _clearFiltersText;
        set => SetAndRaise(ClearFiltersTextProperty, ref _clearFiltersText, value);
    }
}
