/*
 * Builds the list of period definitions for a league and season: one definition per regular
 * period, then four overtime definitions. The public overload loads the league's seasons and all
 * leagues at the same time. It then looks both records up by Id and throws
 * InvalidOperationException if either is absent. Finally it hands them to the private overload,
 * which builds the list from the league's period settings for that season.
 */
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.PeriodTime;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Reporting {

	public class PeriodInfoService : IPeriodInfoService {

		/// <summary>
		/// Used twice: as the number of overtime definitions added after the regular periods, and
		/// as the limit below which regular periods are labelled as halves instead of quarters.
		/// </summary>
		private const int FourQuartersCount = 4;

		private const string QuarterLabelConstant = "Q";

		private const string HalfLabelConstant = "H";

		private const string OvertimeLabelConstant = "OT";

		private readonly IDataProvider _dataProvider;

		public PeriodInfoService(IDataProvider dataProvider) {
			_dataProvider = dataProvider;
		}

		public async Task<IReadOnlyCollection<PeriodDefinition>> GetPeriods(EntityId leagueId, EntityId seasonId, CancellationToken cancellationToken = default) {
			var seasonsTask = _dataProvider.GetSeasons(leagueId, cancellationToken);
			var leaguesTask = _dataProvider.GetLeagues(cancellationToken);
			// Both requests run at the same time, so the Result reads below do not block.
			await Task.WhenAll(seasonsTask, leaguesTask);

			var leagues = leaguesTask.Result;
			var seasons = seasonsTask.Result;
			var selectedLeague = leagues.FirstOrDefault(p => p.Id == leagueId);
			if (selectedLeague is null) {
				throw new InvalidOperationException($"Could not find league by iid {leagueId.Iid}");
			}

			var selectedSeason = seasons.FirstOrDefault(p => p.Id == seasonId);
			if (selectedSeason is null) {
				throw new InvalidOperationException($"Could not find season by iid {seasonId.Iid}");
			}

			return GetPeriods(selectedLeague, selectedSeason).ToList();
		}

		private IReadOnlyCollection<PeriodDefinition> GetPeriods(League league, Season season) {
			var result = new List<PeriodDefinition>();
			// A period entry for this exact season wins, and an entry with Season 0 is the
			// fallback. If neither exists, or the league has no periods, the list comes back
			// empty.
			var periodInfo = league?.LeaguePeriods?.FirstOrDefault(pi => season.Id.Iid == pi.Season) ?? league?.LeaguePeriods?.FirstOrDefault(pi => pi.Season == 0);
			if (periodInfo is null) {
				return result;
			}

			var standardPeriodLabel = QuarterLabelConstant;
			// For example, NumberPeriodRp 2 gives H1 and H2, while 4 gives Q1 to Q4.
			if (periodInfo.NumberPeriodRp < FourQuartersCount) {
				standardPeriodLabel = HalfLabelConstant;
			}

			for (int i = 1; i <= periodInfo.NumberPeriodRp; i++) {
				AddStandardPeriodDefinition(result, periodInfo, standardPeriodLabel, i);
			}

			// Overtime periods continue the numbering. With NumberPeriodRp 4, periods 5 to 8 are
			// added and labelled OT1 to OT4.
			for (int i = periodInfo.NumberPeriodRp + 1; i <= periodInfo.NumberPeriodRp + FourQuartersCount; i++) {
				AddOvertimePeriodDefinition(result, periodInfo, i);
			}

			return result;
		}

		private void AddOvertimePeriodDefinition(List<PeriodDefinition> periods, LeaguePeriodInfo periodInfo, int periodIndex) {
			// The label number is the offset past the regular periods. The range and the initial
			// selection both span 0 to MinPeriodEndTime.
			periods.Add(new PeriodDefinition {
				Label = OvertimeLabelConstant + (periodIndex - periodInfo.NumberPeriodRp),
				Max = periodInfo.MinPeriodEndTime,
				Min = 0,
				SelectionEnd = periodInfo.MinPeriodEndTime,
				SelectionStart = 0,
				Period = periodIndex
			});
		}

		private void AddStandardPeriodDefinition(List<PeriodDefinition> periods, LeaguePeriodInfo periodInfo, string periodLabel, int periodIndex) {
			// The range and the initial selection both span 0 to MinPeriodRp, and the label is the
			// given prefix plus the 1-based index.
			periods.Add(new PeriodDefinition {
				Label = periodLabel + periodIndex,
				Max = periodInfo.MinPeriodRp,
				Min = 0,
				SelectionEnd = periodInfo.MinPeriodRp,
				SelectionStart = 0,
				Period = periodIndex
			});
		}

	}

}
