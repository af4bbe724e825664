using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls.Converters;

namespace Pelberia.Baseball.App.Practice;

public sealed class GroupsAndPlayersControl : UserControl
{
    public static IValueConverter GroupIndexConverter { get; } =
        new FuncValueParameterConverter<int, bool, string>((idx, isDetailed) =>
            isDetailed
                ? $"{Master.Group} {idx + 1}"
                : $"{idx + 1}"
        );

    public static IValueConverter PlayerSummaryConverter { get; } =
        new FuncValueConverter<PracticeSessionGroup?, string?>(group => group is null
            ? null
            : group.Session.GetBattingPracticePlayers(group.Id.Id).ToArray() switch
            {
                [] => Converters.EmDash,
                [var @player] => player.FullName,
                var players => string.Format(Master.PlayersCount, players.Length)
            });
    public GroupsAndPlayersControl()
    {
        this.InitializeComponent();
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
