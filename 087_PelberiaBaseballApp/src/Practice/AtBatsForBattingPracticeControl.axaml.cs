/*
 * Defines a user control whose content comes entirely from its XAML markup. The constructor's only
 * work is InitializeComponent, which loads that markup into this instance through
 * AvaloniaXamlLoader.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Controls.Primitives;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.Imaging;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Pelberia.Baseball.Controls;

namespace Pelberia.Baseball.App.Practice;

public class AtBatsForBattingPracticeControl : UserControl
{
    public AtBatsForBattingPracticeControl()
    {
        this.InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
