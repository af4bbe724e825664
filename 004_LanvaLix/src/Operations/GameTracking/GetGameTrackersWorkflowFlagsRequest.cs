/*
 * Requests workflow flags for game trackers, chosen by string ids or numeric iids and paged with
 * Skip and Take.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using LanvaLix.Sport;

namespace LanvaLix.Operations.GameTracking;

public class GetGameTrackersWorkflowFlagsRequest
{
    public List<string> Ids { get; set; }

    public List<uint> Iids { get; set; }

    public int Skip { get; set; }

    public int Take { get; set; }
}
