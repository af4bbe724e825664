/*
 * Base for all ranking sets. An unset Updated reads as DateTime.MinValue, never null.
 */
using Newtonsoft.Json;
using System;

namespace LanvaLix.Basketball
{
    public class RankingsBase
    {
        public DateTime Updated { get; set; }
    }
}
