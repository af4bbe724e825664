/*
 * Event entity whose date and number come from its Game; a GameNumber of zero or below gives a
 * null number.
 */
namespace Pelberia.Baseball.DataContracts
{
    public class BatballEventEntity : EventEntityBase
    {
        public bool? SavePitchResult { get; set; }

        public override string EntityDate => Game.Date.ToString("yyyy-MM-dd");

        public override string EntityNumber => this.Game.GameNumber > 0 ? this.Game.GameNumber.ToString() : null;
    }
}
