using LanvaLix.Baseball;

namespace Pelberia.Baseball.DataContracts.Source
{
    /// <summary>
    /// What was tagged on the play.
    /// </summary>
    public class Tagged
    {

        //A tag can occur with a runner, a ball moving loose in FF territory,
        //... or a batter.
        public TaggedType Type {
            get;
            set;
        }
    }
}
