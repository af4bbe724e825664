/*
 * Builds a plate-appearance report filled with placeholder figures derived from a set of pitches
 * rather than from real outcomes. GetReportFakeData creates one row for all pitches, one per pitch
 * type, one per opponent chosen by the inherited selector, and one per opponent and pitch type,
 * then passes each row's pitch subset to FakeFillPlateAppearanceReportResult. That helper sets
 * nearly every cell's count to the number of pitches whose balls and strikes were equal before the
 * pitch, sums those counts into the group totals, and finally rescales percentages against the
 * row's plate-appearance count. The inherited filter, pitches and selector are only read, never
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Core.Services.DataProvider;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Baseball;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.PlateAppearance;

/// <summary>
/// Report producer whose rows come entirely from grouping the inherited Pitches; it declares no
/// fields of its own.
/// </summary>
public class FakePlateAppearanceReporting: FakeDataReport<PlateAppearanceReport>
{
	/// <summary>
	/// Adds nothing to the base constructor; the Filter, Pitches and OpponentSelector members read
	/// below are inherited.
	/// </summary>
	public FakePlateAppearanceReporting(DataFilter filter, Pitch[] pitches, Func<Pitch, Player> opponentSelector) : base(filter, pitches, opponentSelector)
	{
	}

	/// <summary>
	/// Returns a new report on each call, with rows appended total first, then one per pitch type,
	/// then each opponent's row followed immediately by that opponent's pitch-type rows. Example:
	/// types A and B, opponent X seeing only A and opponent Y seeing A and B, give 1 + 2 + (1+1) +
	/// (1+2) = 8 rows.
	/// </summary>
	public override PlateAppearanceReport GetReportFakeData()
	{
		// The report carries the same filter object the fake data was built for.
		var result = new PlateAppearanceReport(Filter);

		// The total row uses a default-constructed PitchReportId in place of a pitch type or
		// opponent key.
		var resultTotal = new PlateAppearanceReportResult(new PitchReportId());
		FakeFillPlateAppearanceReportResult(resultTotal, Pitches);
		result.Results.Add(resultTotal);
		
		// GroupBy yields distinct keys, so ToDictionary cannot hit a duplicate key, but it throws
		// ArgumentNullException on a null key. Each group becomes an array so the fill method can
		// enumerate it many times cheaply.
		foreach (var pitch in Pitches.GroupBy(p => p.PitchType).ToDictionary(g => g.Key, g => g.ToArray()))
		{
			var pitchResult = new PlateAppearanceReportResult(pitch.Key);
			FakeFillPlateAppearanceReportResult(pitchResult, pitch.Value);
			result.Results.Add(pitchResult);
		}
		
		// Same grouping, keyed by the opponent the selector returns for each pitch; a null
		// opponent makes ToDictionary throw.
		foreach (var opponent in Pitches.GroupBy(OpponentSelector).ToDictionary(g => g.Key, g => g.ToArray()))
		{
			var opponentResult = new PlateAppearanceReportResult(opponent.Key);
			FakeFillPlateAppearanceReportResult(opponentResult, opponent.Value);
			result.Results.Add(opponentResult);
			
			// Grouping is redone within this opponent's own pitches, so a pitch type only gets a
			// row under opponents who actually saw it.
			foreach (var pitch in opponent.Value.GroupBy(p => p.PitchType).ToDictionary(g => g.Key, g => g.ToArray()))
			{
				// Two-key row, opponent plus pitch type, which sets it apart from the single-key
				// rows above.
				var pitchResult = new PlateAppearanceReportResult(opponent.Key, pitch.Key);
				FakeFillPlateAppearanceReportResult(pitchResult, pitch.Value);
				result.Results.Add(pitchResult);
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Fills every cell of one row from the given pitches; the counts do not depend on what a cell
	/// stands for, only on how many pitches came at an even count. pitches is enumerated once per
	/// cell, so callers pass materialised arrays.
	/// </summary>
	private static void FakeFillPlateAppearanceReportResult(PlateAppearanceReportResult result, IEnumerable<Pitch> pitches)
	{
		// Only result is checked; a null pitches fails at the first Count call instead.
		if (result == null) throw new ArgumentNullException(nameof(result));
		
		//FA
		result.AllPlateAppearances.Count = Helpers.Count(pitches);
		// If AllValues includes this cell, the closing loop recomputes it as 100*n/max(1,n), which
		// is 100 for any n above zero and 0 when n is zero.
		result.AllPlateAppearances.Percentage = 100;
		
		// The predicate counts pitches taken at 0-0, 1-1, 2-2 and so on; pitches at 0-0, 1-0, 1-1
		// and 2-1 give 2. Every Count assignment below uses this same predicate.
		result.TotalPitches.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		// Math.Round rounds halfway values to even, so a ratio of 0.5 becomes 0. If Helpers.Count
		// returns 0 for an empty group, 0/0 in double is NaN and Math.Round keeps it; the Math.Max
		// guard in the closing loop avoids that for the cells it revisits.
		result.TotalPitches.Percentage = Math.Round(1d*result.TotalPitches.Count/Helpers.Count(pitches));
		
		result.BattersFaced.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.BattersFaced.Percentage = Math.Round((1d*result.BattersFaced.Count/Helpers.Count(pitches)));
		
		result.BIP.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.BIP.Percentage = Math.Round(1d*result.BIP.Count/Helpers.Count(pitches));
		
		result.NonBIP.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.NonBIP.Percentage = Math.Round(1d*result.NonBIP.Count/Helpers.Count(pitches));
		
		//BIP-Safe
		result.BIPSafeHits.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.BIPSafeHits.Percentage = Math.Round(1d*result.BIPSafeHits.Count/Helpers.Count(pitches));
		
		result.BIPSafeFirstB.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.BIPSafeFirstB.Percentage = Math.Round(1d*result.BIPSafeFirstB.Count/Helpers.Count(pitches));
		
		result.BIPSafeSecondB.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes); 
		result.BIPSafeSecondB.Percentage = Math.Round(1d*result.BIPSafeSecondB.Count/Helpers.Count(pitches));
		
		result.BIPSafeThirdB.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.BIPSafeThirdB.Percentage = Math.Round(1d*result.BIPSafeThirdB.Count/Helpers.Count(pitches));
		
		result.BIPSafeHR.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.BIPSafeHR.Percentage = Math.Round(1d*result.BIPSafeHR.Count/Helpers.Count(pitches));
		
		result.BIPSafeROE.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.BIPSafeROE.Percentage = Math.Round(1d*result.BIPSafeROE.Count/Helpers.Count(pitches));
		
		result.BIPSafeFCSafe.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.BIPSafeFCSafe.Percentage = Math.Round(1d*result.BIPSafeFCSafe.Count/Helpers.Count(pitches));
		
		result.BIPSafeOther.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.BIPSafeOther.Percentage = Math.Round(1d*result.BIPSafeOther.Count/Helpers.Count(pitches));
		
		// Sum of eight equal counts, so this is eight times the even-count figure: 5 such pitches
		// give 40, which can exceed the number of pitches.
		result.BIPSafeTotal.Count = result.BIPSafeHits.Count
		                            + result.BIPSafeFirstB.Count
		                            + result.BIPSafeSecondB.Count
		                            + result.BIPSafeThirdB.Count
		                            + result.BIPSafeHR.Count
		                            + result.BIPSafeROE.Count
		                            + result.BIPSafeFCSafe.Count
		                            + result.BIPSafeOther.Count;
		result.BIPSafeTotal.Percentage = Math.Round(1d*result.BIPSafeTotal.Count/Helpers.Count(pitches));
		
		//BIP-Out
		result.BIPOutOut.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.BIPOutOut.Percentage = Math.Round(1d*result.BIPOutOut.Count/Helpers.Count(pitches));
		
		result.BIPOutFCout.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.BIPOutFCout.Percentage = Math.Round(1d*result.BIPOutFCout.Count/Helpers.Count(pitches));
		
		result.BIPOutSac.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.BIPOutSac.Percentage = Math.Round(1d*result.BIPOutSac.Count/Helpers.Count(pitches));
		
		result.BIPOutSF.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.BIPOutSF.Percentage = Math.Round(1d*result.BIPOutSF.Count/Helpers.Count(pitches));
		
		result.BIPOutOther.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.BIPOutOther.Percentage = Math.Round(1d*result.BIPOutOther.Count/Helpers.Count(pitches));
		
		// Five equal terms, so 5 even-count pitches give 25.
		result.BIPOutTotal.Count = result.BIPOutOut.Count + result.BIPOutFCout.Count + result.BIPOutSac.Count + result.BIPOutSF.Count + result.BIPOutOther.Count;
		result.BIPOutTotal.Percentage = Math.Round((1d*result.BIPOutTotal.Count/Helpers.Count(pitches)));
		
		//Non-BIP Safe
		result.NonBIPSafeBB.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.NonBIPSafeBB.Percentage = Math.Round(1d*result.NonBIPSafeBB.Count/Helpers.Count(pitches));
		
		result.NonBIPSafeHBP.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.NonBIPSafeHBP.Percentage = Math.Round(1d*result.NonBIPSafeHBP.Count/Helpers.Count(pitches));
		
		result.NonBIPSafeOther.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.NonBIPSafeOther.Percentage = Math.Round(1d*result.NonBIPSafeOther.Count/Helpers.Count(pitches));
		
		// Three equal terms, so 5 even-count pitches give 15.
		result.NonBIPSafeTotal.Count = result.NonBIPSafeBB.Count + result.NonBIPSafeHBP.Count + result.NonBIPSafeOther.Count;
		result.NonBIPSafeTotal.Percentage = Math.Round(1d*result.NonBIPSafeTotal.Count/Helpers.Count(pitches));
		
		//Non-BIP Out
		result.NonBIPOutSO.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.NonBIPOutSO.Percentage = Math.Round(1d*result.NonBIPOutSO.Count/Helpers.Count(pitches));
		
		result.NonBIPOutOther.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.NonBIPOutOther.Percentage = Math.Round(1d*result.NonBIPOutOther.Count/Helpers.Count(pitches));
		
		// Two equal terms, so 5 even-count pitches give 10.
		result.NonBIPOutTotal.Count = result.NonBIPOutSO.Count + result.NonBIPOutOther.Count;
		result.NonBIPOutTotal.Percentage = Math.Round(1d*result.NonBIPOutTotal.Count/Helpers.Count(pitches));
		
		//SL
		result.AB.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.AB.Percentage = Math.Round(1d*result.AB.Count/Helpers.Count(pitches));
		
		result.G.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.G.Percentage = Math.Round(1d*result.G.Count/Helpers.Count(pitches));
		
		result.RBI.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.RBI.Percentage = Math.Round(1d*result.RBI.Count/Helpers.Count(pitches));
		
		result.R.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.R.Percentage = Math.Round(1d*result.R.Count/Helpers.Count(pitches));
		
		result.IBB.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.IBB.Percentage = Math.Round(1d*result.IBB.Count/Helpers.Count(pitches));
		
		result.K.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.K.Percentage = Math.Round(1d*result.K.Count/Helpers.Count(pitches));
		
		result.SH.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.SH.Percentage = Math.Round(1d*result.SH.Count/Helpers.Count(pitches));
		
		//Averages
		result.AVG.Count = 0;
		result.AVG.Percentage = 0;
		// Fraction cells keep Count and Percentage at 0 because the closing loop skips them.
		result.AVG.ReportCellType = ReportCellType.Fraction;
		
		result.OBP.Count = 0;
		result.OBP.Percentage = 0;
		result.OBP.ReportCellType = ReportCellType.Fraction;
		
		result.SLG.Count = 0;
		result.SLG.Percentage = 0;
		result.SLG.ReportCellType = ReportCellType.Fraction;
		
		result.OPS.Count = 0;
		result.OPS.Percentage = 0;
		result.OPS.ReportCellType = ReportCellType.Fraction;
		
		//Approach
		result.Chase.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.Chase.Percentage = Math.Round(1d*result.Chase.Count/Helpers.Count(pitches));
		
		result.Contact.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.Contact.Percentage = Math.Round(1d*result.Contact.Count/Helpers.Count(pitches));
		
		result.Error.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.Error.Percentage = Math.Round(1d*result.Error.Count/Helpers.Count(pitches));
		
		result.FieldersChoice.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.FieldersChoice.Percentage = Math.Round(1d*result.FieldersChoice.Count/Helpers.Count(pitches));
		
		result.FlyOut.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.FlyOut.Percentage = Math.Round(1d*result.FlyOut.Count/Helpers.Count(pitches));
		
		result.Fouls.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.Fouls.Percentage = Math.Round(1d*result.Fouls.Count/Helpers.Count(pitches));
		
		result.GroundOut.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.GroundOut.Percentage = Math.Round(1d*result.GroundOut.Count/Helpers.Count(pitches));
		
		result.LineOut.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.LineOut.Percentage = Math.Round(1d*result.LineOut.Count/Helpers.Count(pitches));
		
		result.Miss.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.Miss.Percentage = Math.Round(1d*result.Miss.Count/Helpers.Count(pitches));
		
		result.PopOut.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.PopOut.Percentage = Math.Round(1d*result.PopOut.Count/Helpers.Count(pitches));
		
		result.Swing.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.Swing.Percentage = Math.Round(1d*result.Swing.Count/Helpers.Count(pitches));

		result.SwingAndMiss.Count = pitches.Count(p => p.CountBefore.Balls == p.CountBefore.Strikes);
		result.SwingAndMiss.Percentage = Math.Round(1d*result.SwingAndMiss.Count/Helpers.Count(pitches));
		
		// Which cells AllValues yields decides which earlier Percentage values survive. With
		// AllPlateAppearances at 12 and 5 even-count pitches, an ordinary cell becomes
		// round(100*5/12) = 42 and BIPSafeTotal becomes round(100*40/12) = 333.
		foreach (var value in result.AllValues)
		{
			// Skipping here leaves the four averages at zero with their Fraction type.
			if(value.ReportCellType == ReportCellType.Fraction)
				continue;
			
			// Every earlier Percentage other than the Text cells is overwritten here, so the
			// Math.Round ratios above only last until this loop. Example: Count 3 of 12 plate
			// appearances gives 100*3/12 = 25. With an AllPlateAppearances count of zero the
			// percentages are 0.
			value.Percentage = Math.Round(100d*value.Count/Math.Max(1, result.AllPlateAppearances.Count));
			// Each non-fraction cell the loop reaches is set to Regular, replacing whatever type
			// it had before.
			value.ReportCellType = ReportCellType.Regular;
		}
	}
}
