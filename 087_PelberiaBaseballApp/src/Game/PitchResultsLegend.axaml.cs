/*
 * Code-behind for a legend control that loads its XAML, exposes the three pitch result categories
 * as a static array, and supplies a converter that yields a spacing value depending on UI culture
 * and operating system.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Baseball.App.Game;
using Pelberia.Baseball.Model.Base.Localization;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.UIModel;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Pelberia.Baseball.App.Game;

public sealed partial class PitchResultsLegend : UserControl
{ 
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public PitchResultsLegend()
    {
        this.InitializeComponent(); 
    }

    public static readonly PitchResultCategory[] PitchResults = new[] { PitchResultCategory.Ball, PitchResultCategory.Strike, PitchResultCategory.Contact };


    /// <summary>
    /// Ignores its input and reads the current UI culture on each conversion: a Chinese UI on
    /// Windows gives 5, a Chinese UI elsewhere gives 3, and any other culture gives 1.
    /// </summary>
    public static IValueConverter IsChineseUIToAddSpaceConverter { get; } = new FuncValueConverter<object, double>(_ => LocalizationCulture.IsChineseUI(CultureInfo.CurrentUICulture.Name) ?
        RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? 5d : 3d : 1d);
}
