/*
 * A user control that loads its layout from XAML when constructed and exposes one shared selector
 * turning season, league and team models into display text.
 */
using System.Reactive.Linq;
using Pelberia.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using ReactiveUI;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.App.Controls
{
    public class ChooseTeamControl : UserControl
    {
        public static IMemberSelector ObjectNameSelector { get; } =
            new FuncMemberSelector<object,string>(v =>
            {
                // Types are tested in order, so a season shows its ID as text.
                if (v is SeasonModel season)
                    return season.SeasonID.ToString();
                if (v is LeagueModel league)
                    return league.LeagueName;
                if (v is TeamModel team)
                    return team.TeamName;

                // Any other value falls back to ToString, and null yields null.
                return v?.ToString();
            });
        public ChooseTeamControl()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
