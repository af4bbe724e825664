/*
 * Names one row of a basic-stats distribution table. Table picks the table, and the other
 * properties hold the row keys for each kind of table: bunt/BIP type, pitch type, pitch result,
 * BIP type, BIP result and non-BIP result. NonBipResultStat sets only Table and NonBipResult and
 * leaves the other keys at their defaults.
 */
using Avalonia.Interactivity;
using ReactiveUI;
using Pelberia.Baseball.Model.DataPanel.BasicStats;
using Pelberia.Baseball.Model.Games;
using static Pelberia.Baseball.Model.Games.Bases;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.UIModel;
using static Pelberia.Baseball.UIModel.PitchStats;
using Pelberia.Common;
using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;
using Pelberia.Baseball.UIModel.HeatMap;
using Pelberia.Baseball.Model.Base;
using static Pelberia.Baseball.UIModel.HeatMap.IZoneDefinition;
using System.Reactive;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Media;
using Splat;
using Newtonsoft.Json;
using PitchResult = Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult;

namespace Pelberia.Baseball.Core.UIModel
{
    public class BasicStatsTableAndRows
    {
        public DistributionTable Table {get; set;}
        public BuntBipType BuntBipType {get; set;}
        public PitchTypeBS PitchTypeBS {get; set;}
        public PitchResult PitchResult {get; set;}
        public BipType BipType {get; set;}
        public BipResult BipResult {get; set;}
        public NonBipResult NonBipResult {get; set;}
    } 
}
