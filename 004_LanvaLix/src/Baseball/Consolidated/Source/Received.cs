/*
 * How a thrown ball was received: one boolean per outcome or technique, a miss type, a catch, and
 * an array of receive types that stays null until assigned.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class Received
    {
        public bool Missed { get; set; }
        public bool Error { get; set; }
        public bool Stretch { get; set; }
        public bool Scoop { get; set; }
        public bool Pick { get; set; }
        public bool Jump { get; set; }
        public bool Standard { get; set; }
        public ReceivedMissType MissedType { get; set; }
        public Catch Catch { get; set; }
        public ReceiveType[] ReceiveTypes { get; set; }
    }
}
