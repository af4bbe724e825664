/*
 * Plate-discipline columns: None and Total, then pitch counts split by take or swing outcome.
 */
namespace Pelberia.Baseball.Model.DataPanel;
public enum PlateDisciplineReportColumn
{
    None,
    Total,
    Pitches, NoSwing, TakeBall, TakeStrike, Swing, SwingMiss, Foul, BIP,
}
