using Avalonia.Markup.Xaml;
#region

using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Data.Converters;

#endregion

namespace Pelberia.Baseball.App.Game.QuickSelect;

public partial class QuickSelectControl : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// The converter below returns one of these as the TabControl's Width.
    /// </summary>
    private const int WidthDefault = 400;
    private const int ExtendedWidthForCJK = 600;

    /// <summary>
    /// Compared exactly with CurrentUICulture.Name, so other tags such as "ja" or "zh-Hans" get the
    /// 400 default.
    /// </summary>
    private static List<string> CJKList = new()
    {
        "zh-Hant",
        "ja-JP",
        "ko-KR"
    };

    public QuickSelectControl()
    {
        InitializeComponent();
    }

    // needed because, for CJK, our labels are wider than English equivalent so we need to adjust width for tabs
    public static IValueConverter SetTabControlWidthOnCJKUI { get; } =
        new FuncValueConverter<object, double>(_ =>
            CJKList.Contains(System.Globalization.CultureInfo.CurrentUICulture.Name) ? ExtendedWidthForCJK : WidthDefault);
}
