using Avalonia.Interactivity;
using ReactiveUI;
using Pelberia.Baseball.Core.Model;
using Pelberia.Baseball.Core.UIModel.HeatMap;
using Pelberia.Baseball.Model.DataPanel.BasicStats;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Games.Bases;
using Pelberia.Baseball.Model.Games.BipUtils;
using Pelberia.Baseball.Model.Games.Rules;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.MultiGame.Batters;
using Pelberia.Baseball.UIModel;
using Pelberia.Baseball.UIModel.PitchStats;
using Pelberia.Common;
using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;
using static Pelberia.Baseball.Core.UIModel.HeatMap.StateResetter;
using Pelberia.Baseball.UIModel.HeatMap;
using Pelberia.Baseball.Model.Games.GameLog;
using Pelberia.Common.Utils.FinalEnum;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Core.ReportPanel.Reports.Pitch.BasicStats;
using Pelberia.Baseball.UIModel.GamesDB;
using static Pelberia.Baseball.UIModel.HeatMap.IZoneDefinition;
using System.Reactive;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Media;
using Splat.Logging;
using Newtonsoft.Json;

namespace Pelberia.Baseball.Core.UIModel
{
    /// <summary>
    /// Identifies which distribution table and which row a statistic belongs to; a row sets only
    /// the field that matches its table and leaves the rest at their defaults.
    /// </summary>
    public class BasicStatsTableAndRows
    {
        /// <summary>
        /// Non-BIP rows set this to BIPNonBip together with NonBipResult.
        /// </summary>
        public DistributionTable Table {get; set;}
        public BuntBipType BuntBipType {get; set;}
        public PitchTypeBS PitchTypeBS {get; set;}
        public PitchResult PitchResult {get; set;}
        public BipType BipType {get; set;}
        public BipResult BipResult {get; set;}
        public NonBipResult NonBipResult {get; set;}
    } 
}
