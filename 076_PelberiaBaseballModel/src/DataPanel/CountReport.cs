/*
 * Defines the count report and the result row it fills. CountReportResult holds a total, a
 * three-value lead group, a three-value strikes group and a four-by-three grid indexed by balls
 * and strikes. All of these are built when the row is constructed, and AllValues chains them in
 * that order. CountReportValue is a separate count-and-percentage pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataPanel;

public sealed class CountReport : DataPanelReport<CountReportResult>
{
    public CountReport(DataFilter filter) : base(filter)
    {
    }

    public override DataPanelReports ReportType => DataPanelReports.Count;
}

public sealed class CountReportValue
{
	/// <summary>
	/// The constructor is internal, so only code inside this assembly can create these values.
	/// </summary>
	internal CountReportValue()
	{
	}
	
	public int Count { get; set; }
	public double Percentage { get; set; }

	/// <summary>
	/// The hash comes from Count alone, so two values with the same count but different percentages
	/// hash alike.
	/// </summary>
	public override int GetHashCode()
	{
		return Count.GetHashCode();
	}

	/// <summary>
	/// For example, Count 5 and Percentage 12.5 print as "5 (12.5%)".
	/// </summary>
	public override string ToString()
	{
		return $"{Count} ({Percentage}%)";
	}
}

public sealed class CountReportResult : DataPanelReportResult
{
	public sealed class LeadOptionsResult : IEnumerable<DataReportValue>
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
				yield return Even;
				yield return HitterAhead;
				yield return PitcherAhead;
			}
		}
		
		public DataReportValue Even { get; } = new();
		public DataReportValue HitterAhead { get; } = new();
		public DataReportValue PitcherAhead { get; } = new();
	}

	/// <summary>
	/// Keeps the values for 0, 1 and 2 strikes in a list of three. The indexer goes straight to
	/// that list, so any index outside 0 to 2 throws ArgumentOutOfRangeException.
	/// </summary>
	public sealed class StrikesResult : IEnumerable<DataReportValue>
	{
		public DataReportValue this[int strikes] => _strikes[strikes];
		public DataReportValue Strikes0 => _strikes[0];
		public DataReportValue Strikes1 => _strikes[1];
		public DataReportValue Strikes2 => _strikes[2];

		readonly List<DataReportValue> _strikes = Enumerable.Range(0, 3).Select(_ => new DataReportValue()).ToList();

		public IEnumerator<DataReportValue> GetEnumerator()
		{
			return _strikes.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _strikes.GetEnumerator();
		}
	}
	
	public sealed class CountsResult : IEnumerable<DataReportValue>
	{
		/// <summary>
		/// Puts a new value in each of the 12 cells, covering balls 0 to 3 by strikes 0 to 2,
		/// before any property reads them.
		/// </summary>
		internal CountsResult()
		{
			for (var i = 0; i < 4; i++)
			{
				for (var j = 0; j < 3; j++)
				{
					_counts[i, j] = new DataReportValue();
				}	
			}
		}
		
		/// <summary>
		/// The grid is indexed balls first, then strikes, so this[2, 1] is the same cell as
		/// Count21. An index outside the four-by-three grid throws IndexOutOfRangeException.
		/// </summary>
		public DataReportValue this[int balls, int strikes] => _counts[balls, strikes];
		
		public DataReportValue Count00 => _counts[0, 0];
		public DataReportValue Count01 => _counts[0, 1];
		public DataReportValue Count02 => _counts[0, 2];
		public DataReportValue Count10 => _counts[1, 0];
		public DataReportValue Count11 => _counts[1, 1];
		public DataReportValue Count12 => _counts[1, 2];
		public DataReportValue Count20 => _counts[2, 0];
		public DataReportValue Count21 => _counts[2, 1];
		public DataReportValue Count22 => _counts[2, 2];
		public DataReportValue Count30 => _counts[3, 0];
		public DataReportValue Count31 => _counts[3, 1];
		public DataReportValue Count32 => _counts[3, 2];

		private readonly DataReportValue[,] _counts = new DataReportValue[4, 3];
		
		/// <summary>
		/// Walks balls in the outer loop and strikes in the inner one. That gives 0-0, 0-1, 0-2,
		/// 1-0 and so on up to 3-2, the same order as the named properties.
		/// </summary>
		public IEnumerator<DataReportValue> GetEnumerator()
		{
			return Enumerable.Range(0, 4)
				.SelectMany(_ => Enumerable.Range(0, 3), (balls, strikes)
					=> this[balls, strikes])
				.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
	
	public DataReportValue Total { get; } = new();
	public LeadOptionsResult LeadOptions { get; } = new();
	public StrikesResult Strikes { get; } = new();
	public CountsResult Counts { get; } = new();
	
	/// <summary>
	/// Each constructor forwards the report id, plus the player and/or pitch type it takes, to the
	/// matching base constructor and adds nothing else.
	/// </summary>
	public CountReportResult(object pitchReportId) : base(pitchReportId)
	{
	}

	public CountReportResult(Player player, object pitchReportId) : base(player, pitchReportId)
	{
	}

	public CountReportResult(PitchType pitchType, object pitchReportId) : base(pitchType, pitchReportId)
	{
	}

	public CountReportResult(Player player, PitchType pitchType, object pitchReportId) : base(player, pitchType, pitchReportId)
	{
	}


	public DataReportValue this[CountReportColumn column] => this.GetByColumn(column);

	/// <summary>
	/// Yields 1 total, 3 lead values, 3 strike values and 12 counts, so 19 values in all, and the
	/// sequence is rebuilt on each read.
	/// </summary>
	public IEnumerable<DataReportValue> AllValues => new[] { Total }
			.Concat(LeadOptions)
			.Concat(Strikes)
			.Concat(Counts);
}
