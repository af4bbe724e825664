/*
 * A name with optional from and to dates bounding when it applied.
 */
namespace LanvaLix.Sport
{
    using System;

    public class HistoricName
    {
        public string Name { get; set; }
        public DateTime? From { get; set; }
        public DateTime? To { get; set; }
    }
}
