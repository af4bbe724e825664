/*
 * Keeps a player and a guidance id so a later revert can return that player's guidance state to
 * the id.
 */
namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Revert an action that sets the current guidance state
    /// </summary>
    public class RevertGuidance : RevertAction
    {
        private string _guidanceId;
        private ProcedurePlayer _player;

        public RevertGuidance(ProcedurePlayer player, string guidanceId)
        {
            _player = player;
            _guidanceId = guidanceId;
        }

        public override void Revert(ProcedurePlayer player)
        {
            if (_player != null)
            {
                _player.StateCache.GetGuidance(out GuidanceState gState);
                gState.RevertToName(_guidanceId);
            }
            // Revert uses the stored player rather than the argument, and clearing it makes any
            // later Revert call do nothing.
            _player = null;
        }
    }
}
