/*
 * Groups a list of angle items under a single practice session id string.
 */
using System.Collections.Generic;

namespace LanvaLix.Assets
{
    public class AnglesPerPracticeSession
    {
        public string PracticeSessionId { get; set; }
        public List<AngleItem> Angles { get; set; }
    }
}
