using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Core.ViewModels.Persistence;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Controls;
using Pelberia.Views;
using AddRemoveUserToReportOptions = Pelberia.Baseball.Core.ViewModels.Persistence.AddRemoveUserToReportOptions;

namespace Pelberia.Baseball.App.Persistence;

public sealed class ShareReportView : NavigationViewBase<ShareReportViewModel>
{
    public ShareReportView() => InitializeComponent();

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
            AvaloniaXamlLoader.Load(this);
    }

    public static IValueConverter AddUserOptionsConverter { get; } = new FuncValueConverter<AddRemoveUserToReportOptions, string>(value => value switch
    {
        AddRemoveUserToReportOptions.SingleReport => Master.AddUser,
        AddRemoveUserToReportOptions.AllReports => Master.AddUserToAllReports,
        _ => value.ToString()
    });

    public static IValueConverter RemoveUserOptionsConverter { get; } = new FuncValueConverter<AddRemoveUserToReportOptions, string>(value => value switch
    {
            AddRemoveUserToReportOptions.SingleReport => Master.Remove,
            AddRemoveUserToReportOptions.AllReports => Master.RemoveFromAllReports,
            _ => value.ToString()
    });
}
