/*
 * Holds the figures of one row of the basic stats report as a tree of report values and flattens
 * them into one sequence. Three nested group classes expose their values as get-only properties
 * and list them through a private iterator, so enumerating a group walks its properties in a fixed
 * order. AllValues chains the row's own AllPitches value with each group in turn. ToString labels
 * the row from its distribution table and the row selector that matches that table. The
 * constructors do nothing but pass the row selector on to the base class.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;

namespace Pelberia.Baseball.Model.DataPanel;

public sealed class BasicStatsReportResult : DataPanelReportResult
{
	/// <summary>
	/// A group of 23 values for the pitches table. Both GetEnumerator methods start a fresh
	/// iterator over Values on every call, so the group can be enumerated any number of times. The
	/// yield order in Values is the order the group contributes to AllValues. A property added here
	/// without a matching yield is left out of the flattened sequence.
	/// </summary>
	public sealed class PitchesResult : IEnumerable<DataReportValue> 
	{
		public IEnumerator<DataReportValue> GetEnumerator()
		{
			return Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Values.GetEnumerator();
		}

		private IEnumerable<DataReportValue> Values {
			get {
				yield return Pitches;

				yield return PitchesG;

				yield return PitchesPabf;

				yield return PitchesAb;

				yield return PitchesBip;

				yield return PitchesR;

				yield return PitchesH;

				yield return PitchesFirstB;

				yield return PitchesSecondB;

				yield return PitchesThirdB;

				yield return PitchesHr;

				yield return PitchesRbi;

				yield return PitchesRoe;

				yield return PitchesBb;

				yield return PitchesIbb;

				yield return PitchesK;

				yield return PitchesHbp;

				yield return PitchesSh;

				yield return PitchesSf;

				yield return PitchesAvg;

				yield return PitchesObp;

				yield return PitchesSlg;

				yield return PitchesOps;
			}
		}
		
		public DataReportValue Pitches { get; } = new();
		public DataReportValue PitchesG { get; } = new();
		public DataReportValue PitchesPabf { get; } = new();
		public DataReportValue PitchesAb { get; } = new();
		public DataReportValue PitchesBip { get; } = new();
		public DataReportValue PitchesR { get; } = new();
		public DataReportValue PitchesH { get; } = new();
		public DataReportValue PitchesFirstB { get; } = new();
		public DataReportValue PitchesSecondB { get; } = new();
		public DataReportValue PitchesThirdB { get; } = new();
		public DataReportValue PitchesHr { get; } = new();
		public DataReportValue PitchesRbi { get; } = new();
		public DataReportValue PitchesRoe { get; } = new();
		public DataReportValue PitchesBb { get; } = new();
		public DataReportValue PitchesIbb { get; } = new();
		public DataReportValue PitchesK { get; } = new();
		public DataReportValue PitchesHbp { get; } = new();
		public DataReportValue PitchesSh { get; } = new();
		public DataReportValue PitchesSf { get; } = new();
		public DataReportValue PitchesAvg { get; } = new();
		public DataReportValue PitchesObp { get; } = new();
		public DataReportValue PitchesSlg { get; } = new();
		public DataReportValue PitchesOps { get; } = new();
	}

	/// <summary>
	/// A two-value group: the total comes first and the percentage second. Five properties of the
	/// row use this class, so together they add ten values to AllValues.
	/// </summary>
	public sealed class PitchPercentageResult : IEnumerable<DataReportValue>
	{
		public IEnumerator<DataReportValue> GetEnumerator()
		{
			return Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Values.GetEnumerator();
		}

		private IEnumerable<DataReportValue> Values {
			get {
				yield return Total;
				yield return Pct;
			}
		}
		
		public DataReportValue Total { get; } = new();
		public DataReportValue Pct { get; } = new();
	}

	/// <summary>
	/// Twelve values in pairs, each count followed by its percentage. PitchTypeSpeedAvg is a plain
	/// settable double and is never yielded, so it is absent from AllValues and has to be read on
	/// its own.
	/// </summary>
	public sealed class PitchTypeResult : IEnumerable<DataReportValue>
	{
		public IEnumerator<DataReportValue> GetEnumerator()
		{
			return Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Values.GetEnumerator();
		}

		private IEnumerable<DataReportValue> Values {
			get {
				yield return PitchTypeTotal;
				yield return PitchTypePct;

				yield return PitchTypeBall;
				yield return PitchTypeBallPct;

				yield return PitchTypeStrike;
				yield return PitchTypeStrikePct;

				yield return PitchTypeSwing;
				yield return PitchTypeSwingPct;

				yield return PitchTypeMiss;
				yield return PitchTypeMissPct;

				yield return PitchTypeChase;
				yield return PitchTypeChasePct;
			}
		}

		public double PitchTypeSpeedAvg { get; set; }
		
		public DataReportValue PitchTypeTotal { get; } = new();
		public DataReportValue PitchTypePct { get; } = new();

		public DataReportValue PitchTypeBall { get; } = new();
		public DataReportValue PitchTypeBallPct { get; } = new();

		public DataReportValue PitchTypeStrike { get; } = new();
		public DataReportValue PitchTypeStrikePct { get; } = new();

		public DataReportValue PitchTypeSwing { get; } = new();
		public DataReportValue PitchTypeSwingPct { get; } = new();

		public DataReportValue PitchTypeMiss { get; } = new();
		public DataReportValue PitchTypeMissPct { get; } = new();

		public DataReportValue PitchTypeChase { get; } = new();
		public DataReportValue PitchTypeChasePct { get; } = new();
	}
	
	
	/// <summary>
	/// None of the constructors does any work of its own. Each hands the row selector, the
	/// distribution table and the report id to the matching base constructor. The groups below are
	/// built by their property initializers whichever constructor is used.
	/// </summary>
	public BasicStatsReportResult(object pitchReportId) : base(pitchReportId)
	{
	}

	public BasicStatsReportResult(DistributionTable distributionTable, object pitchReportId) : base(distributionTable, pitchReportId)
	{
	}

	public BasicStatsReportResult(PitchTypeBS pitchType, DistributionTable distributionTable, object pitchReportId) : base(pitchType, distributionTable, pitchReportId)
	{
	}

	public BasicStatsReportResult(BasicStats.BasicStatsReportRows.PitchResult pitchResult, DistributionTable distributionTable, object pitchReportId) : base(pitchResult, distributionTable, pitchReportId)
	{
	}
	
	public BasicStatsReportResult(BipType bipType, DistributionTable distributionTable, object pitchReportId) : base(bipType, distributionTable, pitchReportId)
	{
	}
	
	public BasicStatsReportResult(BuntBipType buntBipTypeRes, DistributionTable distributionTable, object pitchReportId) : base(buntBipTypeRes, distributionTable, pitchReportId)
	{
	}

	public BasicStatsReportResult(BipResult bipResult, DistributionTable distributionTable, object pitchReportId) : base(bipResult, distributionTable, pitchReportId)
	{
	}

	public BasicStatsReportResult(NonBipResult nonBipResult, DistributionTable distributionTable, object pitchReportId) : base(nonBipResult, distributionTable, pitchReportId)
	{
	}
	
	/// <summary>
	/// Looks up a value by report column through GetByColumn. Which value a column maps to is
	/// decided there, not in this class.
	/// </summary>
	public DataReportValue this[BasicStatsReportColumn column] => this.GetByColumn(column);
	
	
	// Report Results
	
	public DataReportValue AllPitches { get; } = new();
	/// <summary>
	/// The group properties are get-only and built once per row. Filling a row therefore means
	/// working on the values these groups hold, since the groups themselves cannot be swapped out.
	/// </summary>
	public PitchesResult PitchesRes { get; } = new();
	public PitchTypeResult PitchTypeRes { get; } = new();
	public PitchPercentageResult PitchResultRes { get; } = new();
	public PitchPercentageResult BipTypeRes { get; } = new();
	public PitchPercentageResult BuntBipTypeRes { get; } = new();
	public PitchPercentageResult BipResultRes { get; } = new();
	/// <summary>
	/// AllValues, declared next, yields AllPitches, then the 23 pitch values, then the 12
	/// pitch-type values, then two values from each of these five groups in the order listed here.
	/// That makes 46 values, and the sequence is rebuilt on each read.
	/// </summary>
	public PitchPercentageResult NonBipResultRes { get; } = new();
	
	
	// Common

	public IEnumerable<DataReportValue> AllValues => new[] { AllPitches }
		.Concat(PitchesRes)
		.Concat(PitchTypeRes)
		.Concat(PitchResultRes)
		.Concat(BipTypeRes)
		.Concat(BuntBipTypeRes)
		.Concat(BipResultRes)
		.Concat(NonBipResultRes);

	/// <summary>
	/// Labels the row for display. The pitches table has no row selector, so it prints just the
	/// table name. Every other listed table appends " -&gt; " and the selector for that table, and
	/// an unlisted table value gives an empty string. For example, a row of the BipType table
	/// prints "BipType -&gt; " followed by its BipType selector.
	/// </summary>
	public override string ToString()
	{
		switch (DistributionTable)
		{
			case DistributionTable.Pitches:
				return $"{DistributionTable}";
			case DistributionTable.PitchType:
				return $"{DistributionTable} -> {BasicStatsReportRowsPitchType}";
			case DistributionTable.PitchResult:
				return $"{DistributionTable} -> {BasicStatsReportRowsPitchResult}";
			case DistributionTable.BipType:
				return $"{DistributionTable} -> {BasicStatsReportRowsBipType}";
			case DistributionTable.BuntBipType:
				return $"{DistributionTable} -> {BasicStatsReportRowsBuntBipType}";
			case DistributionTable.BipResult:
				return $"{DistributionTable} -> {BasicStatsReportRowsBipResult}";
			case DistributionTable.NonBipResult:
				return $"{DistributionTable} -> {BasicStatsReportRowsNonBipResult}";
			default:
				return string.Empty;
		}
	}
}
