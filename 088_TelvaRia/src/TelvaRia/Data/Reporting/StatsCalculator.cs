/*
 * Computes basketball rate statistics as doubles. Each method returns NaN instead of dividing when
 * its denominator is not positive, and most results are scaled to percentages.
 */
using TelvaRia.Model.Reporting;
using LanvaLix.Basketball;

namespace TelvaRia.Data.Reporting {

	public class StatsCalculator : IStatsCalculator {

		public double PointsPerPossession(int points, double possessions) {
			// Only exact zero gives NaN here, so negative possessions produce a negative ratio.
			// For example, 90 points over 80 possessions gives 1.125.
			if (possessions == 0) {
				return double.NaN;
			}

			return points / possessions;
		}

		public double ScorePercentage(int score, double possessions) {
			if (possessions <= 0) {
				return double.NaN;
			}

			// For example, a score of 12 over 40 possessions gives 30.
			return 100 * score / possessions;
		}

		public double TurnoverPercentage(int turnovers, double possessions) {
			if (possessions <= 0) {
				return double.NaN;
			}

			return turnovers / possessions * 100;
		}

		public double FieldGoalsPercentage(int shotsMade, int shotsAttempts) {
			if (shotsAttempts <= 0) {
				return double.NaN;
			}

			return (double)shotsMade / shotsAttempts * 100;
		}

		public double AdjustedFieldGoalsAttemptedPercentage(int pointsMade, int ftMade, int shotAttempts) {
			// Subtracting free-throw points leaves the points scored from field goals.
			double shotMade = pointsMade - ftMade;
			if (shotAttempts <= 0) {
				return double.NaN;
			}

			// Halving turns field-goal points into a per-attempt percentage. For example, 50
			// points with 10 from free throws leaves 40, and 40 over 30 attempts gives 133.3,
			// halved to about 66.7.
			return shotMade / shotAttempts * 100 / 2;
		}

		public double AssistToTurnovers(PossessionReport report) {
			// NaN when there are no turnovers. For example, 12 assists and 4 turnovers gives 3.
			if (report.Turnover <= 0) {
				return double.NaN;
			}

			return (double)report.Assist / report.Turnover;
		}

		public double StealPercentage(PossessionReport report) {
			if (report.Possessions <= 0) {
				return double.NaN;
			}

			// Computed as steals per possession times 100. For example, 5 steals over 50
			// possessions gives 10.
			return (double)report.Steal / report.Possessions * 100;
		}

		public double BlockPercentage(PossessionReport report) {
			if (report.Possessions <= 0) {
				return double.NaN;
			}

			return (double)report.Block / report.Possessions * 100;
		}

		public double Shot2Percentage(int shot2Made, int shot2Attempt) {
			if (shot2Attempt <= 0) {
				return double.NaN;
			}

			return (double)shot2Made / shot2Attempt * 100;
		}

		public double Shot3Percentage(int shot3Made, int shot3Attempt) {
			if (shot3Attempt <= 0) {
				return double.NaN;
			}

			return (double)shot3Made / shot3Attempt * 100;
		}

		public double FreeThrowsPercentage(int ftMade, int ftAttempt) {
			if (ftAttempt <= 0) {
				return double.NaN;
			}

			return (double)ftMade / ftAttempt * 100;
		}

		public double ShootingFoulPercentage(int shotFouls, double possessions) {
			if (possessions <= 0) {
				return double.NaN;
			}

			return 100 * shotFouls / possessions;
		}

		public double PlusOnePercentage(int plusOne, double possessions) {
			if (possessions <= 0) {
				return double.NaN;
			}

			return 100 * plusOne / possessions;
		}

		public double PossessionsPerGame(int totalPossessions, int gamesPlayed) {
			// For example, 300 possessions over 4 games gives 75. Only zero games gives NaN.
			return gamesPlayed == 0 ? double.NaN : (double)totalPossessions / gamesPlayed ;
		}

	}

}
