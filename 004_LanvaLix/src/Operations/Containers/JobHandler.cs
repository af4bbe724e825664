/*
 * A container that runs jobs, with its job type, status and IP address.
 */
namespace LanvaLix.Operations.Containers
{
    public class JobHandler : Container
    {
        public JobHandlerType JobType { get; set; }

        public JobHandlerStatus Status { get; set; }

        public string IpAddress { get; set; }
    }
}
