/*
 * Names the baserunning report's columns in one flat list: None and Total, then nineteen groups of
 * five members. Each group pairs a count situation with stolen-base attempts, steals, caught
 * stealing, runner going and defensive indifference. No member has an explicit value, so each
 * one's number is its position in the list.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum BaserunningReportColumn
{
    None,
    Total,
    /// <summary>
    /// The Overall group starts at 2, and each following group starts five higher. Inserting or
    /// reordering a member shifts the number of every member after it.
    /// </summary>
    OverallSBAttempts, OverallSB, OverallCS, OverallRunnerGoing, OverallDefensiveIndifference,
    PitcherAheadInCountSBAttempts, PitcherAheadInCountSB, PitcherAheadInCountCS, PitcherAheadInCountRunnerGoing, PitcherAheadInCountDefensiveIndifference,
    HitterAheadInCountSBAttempts, HitterAheadInCountSB, HitterAheadInCountCS, HitterAheadInCountRunnerGoing, HitterAheadInCountDefensiveIndifference,
    HittersCountSBAttempts, HittersCountSB, HittersCountCS, HittersCountRunnerGoing, HittersCountDefensiveIndifference,
    TwoStrikesSBAttempts, TwoStrikesSB, TwoStrikesCS, TwoStrikesRunnerGoing, TwoStrikesDefensiveIndifference,
    TwoStrikesExcluding32SBAttempts, TwoStrikesExcluding32SB, TwoStrikesExcluding32CS, TwoStrikesExcluding32RunnerGoing, TwoStrikesExcluding32DefensiveIndifference,
    EvenSBAttempts, EvenSB, EvenCS, EvenRunnerGoing, EvenDefensiveIndifference,
    FirstPitchSBAttempts, FirstPitchSB, FirstPitchCS, FirstPitchRunnerGoing, FirstPitchDefensiveIndifference,
    /// <summary>
    /// There are per-count groups for each ball-strike count except 0-0. Count01SBAttempts is in
    /// the ninth group, so its value is 2 + 8 × 5 = 42.
    /// </summary>
    Count01SBAttempts, Count01SB, Count01CS, Count01RunnerGoing, Count01DefensiveIndifference,
    Count02SBAttempts, Count02SB, Count02CS, Count02RunnerGoing, Count02DefensiveIndifference,
    Count10SBAttempts, Count10SB, Count10CS, Count10RunnerGoing, Count10DefensiveIndifference,
    Count11SBAttempts, Count11SB, Count11CS, Count11RunnerGoing, Count11DefensiveIndifference,
    Count12SBAttempts, Count12SB, Count12CS, Count12RunnerGoing, Count12DefensiveIndifference,
    Count20SBAttempts, Count20SB, Count20CS, Count20RunnerGoing, Count20DefensiveIndifference,
    Count21SBAttempts, Count21SB, Count21CS, Count21RunnerGoing, Count21DefensiveIndifference,
    Count22SBAttempts, Count22SB, Count22CS, Count22RunnerGoing, Count22DefensiveIndifference,
    Count30SBAttempts, Count30SB, Count30CS, Count30RunnerGoing, Count30DefensiveIndifference,
    Count31SBAttempts, Count31SB, Count31CS, Count31RunnerGoing, Count31DefensiveIndifference,
    Count32SBAttempts, Count32SB, Count32CS, Count32RunnerGoing, Count32DefensiveIndifference,
}
