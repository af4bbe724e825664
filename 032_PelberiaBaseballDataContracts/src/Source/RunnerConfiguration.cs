namespace Pelberia.Baseball.DataContracts.Source
{
    /// <summary>
    /// One slot per base; null means the base is empty.
    /// </summary>
    public class RunnerConfiguration
    {
        //1st base runner at start of play
        public LineupEntry RunnerOn1b {
            get;
            set;
        }

        //2nd base runner at start of play
        public LineupEntry RunnerOn2b {
            get;
            set;
        }

        //3rd base runner at start of play
        public LineupEntry RunnerOn3b {
            get;
            set;
        }
    }
}
