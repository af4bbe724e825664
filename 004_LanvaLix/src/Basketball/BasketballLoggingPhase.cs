/*
 * One logging phase of a game: whether it runs live, and its status.
 */
namespace LanvaLix.Basketball {

    public class BasketballLoggingPhase {
        public bool Live { get; set; }
        public BasketballLoggingPhaseStatus Status { get; set; }
    }

}
