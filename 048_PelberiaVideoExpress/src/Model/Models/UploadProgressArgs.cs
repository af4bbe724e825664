/*
 * Progress payloads with display text. ToString shows Done when Complete, the percent when it is 0
 * or more, and Loading when it is negative.
 */
namespace Pelberia.VideoExpress.Model.Models
{
    public class UploadProgressArgs
    {
        public int UploadJobID { get; set; }
        public int GameID { get; set; }
        public bool Complete { get; set; }
        public double Percent { get; set; }
        public double Mbps { get; set; }

        public override string ToString()
        {
            // Speed is appended as given, so 42 percent at 8.5 Mbps prints "42% (8.5 Mbps)".
            return $"{(Complete ? "Done" : ( Percent >= 0 ? $"{Percent}%" : "Loading"))} ({Mbps} Mbps)";
        }
    }

    public class RipProgressArgs
    {
        public int UploadJobID { get; set; }
        public bool Complete { get; set; }
        public double Percent { get; set; }

        public override string ToString()
        {
            return $"{(Complete ? "Done" : (Percent >= 0 ? $"{Percent}%" : "Loading"))}";
        }
    }
}
