/*
 * Generic result shape with a list of T items in Data, a list of string ids in Deleted, and an
 * optional last-updated time.
 */
using System;

namespace LanvaLix.Operations
{
    public class GetDifferentialUpdateResult<T>
    {
        public System.Collections.Generic.List<T> Data { get; set; }

        public System.Collections.Generic.List<string> Deleted { get; set; }

        public DateTime? LastUpdated { get; set; }
    }
}
