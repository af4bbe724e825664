/*
 * Loads the grid's XAML when constructed and exposes static converters for its bindings.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;

using Pelberia.Baseball.Core.ViewModels.Practice;
using Pelberia.Common;

using System.Collections.Generic;
using System.Linq;
using System;
using Avalonia.Markup.Xaml;

namespace Pelberia.Baseball.App.Practice;

public partial class CommonPracticeSessionGrid : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public CommonPracticeSessionGrid()
    {
        InitializeComponent();
    }

    /// <summary>
    /// True only when every bound value is equal under the type's default equality, e.g. [a, a]
    /// gives true and [a, b] gives false; no values gives zero distinct and so false.
    /// </summary>
    public static FuncMultiValueConverter<SelectablePracticeSessionViewModel, bool> ReferenceEqualityConverter { get; } = new(viewModels => viewModels.Distinct().Count() == 1);
    /// <summary>
    /// Puts each string on its own line, using the platform's newline.
    /// </summary>
    public static IValueConverter JoinStringsNewLineConverter { get; } = new FuncValueConverter<IEnumerable<string>, string>(enumerable => string.Join(Environment.NewLine, enumerable));
    /// <summary>
    /// True once the sequence holds at least one string.
    /// </summary>
    public static IValueConverter IsNotEmptyConverter { get; } = new FuncValueConverter<IEnumerable<string>, bool>(enumerable => enumerable.Any());
}
