/*
 * Player moniker reference with an optional unsigned number, used for practice events.
 */
namespace LanvaLix.Editor {

    public sealed class PracticeSessionEventPlayer : BasicMonikerRef {
        public uint? Number { get; set; }
    }

}
