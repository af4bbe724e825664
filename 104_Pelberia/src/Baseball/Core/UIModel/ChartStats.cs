/*
 * Computes the chart's BasicStats from its pitches: CreateStats builds the facets from the pitch
 * source, each UpdateStats starts a pass with the token and feeds it the pitches, filtered by the
 * token's predicate when one is set, and EndStats closes the pass.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ReactiveUI;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Core.UIModel
{
	public class ChartStats
	{
		public BasicStats BasicStats { get; } = new();
		
		public ChartStats(ZoneSprayChart parent)
		{
			Chart = parent;
			// Read once, when the stats are made.
			BasicStats.IsBaseball = parent.IsBaseball;
		}

		public ZoneSprayChart Chart { get; }

		public void CreateStats()
		{
			BasicStats.CreateFacets(Chart.Pitches.Source);
		}

		public void UpdateStats(ChartsStatsToken token)
		{
			var sw = Stopwatch.StartNew();

			BasicStats.BeginStats(token);
			IEnumerable<IAtBatEventEx> items = Chart.Pitches;
			if (token.Predicate != null)
			{
				// Without a predicate, every pitch goes in unfiltered.
				items = Chart.Pitches.Where(token.Predicate).ToArray();
			}

			BasicStats.UpdateState(items);
			sw.Stop();
		}

		public void EndStats()
		{
			BasicStats.EndStats();
		}
	}

	public struct ChartsStatsToken
	{
		public CancellationToken Token { get; set; }
		public Func<IAtBatEventEx, bool> Predicate { get; set; }

		public bool IsCancellationRequested => Token.IsCancellationRequested;
	}
}
