/*
 * Lists output locations per asset; the constructor sets the list to empty rather than null.
 */
using System.Collections.Generic;

namespace LanvaLix.Operations;

public class EncodeStartedResponse
{
    public EncodeStartedResponse()
    {
        this.LocationsData = new List<EncodeLocationData>();
    }

    public List<EncodeLocationData> LocationsData { get; set; }
}
