/*
 * Team variant of the indirect post report, adding no members.
 */
using Newtonsoft.Json;

namespace LanvaLix.Basketball
{
    public class TeamIndirectPostReportWithRanks : IndirectPostReportWithRanks
    {
    }
}
