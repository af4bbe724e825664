/*
 * Time categories where Undefined, at 0, is the default value.
 */
using System;

namespace LanvaLix.Operations.PlayerTracking
{
    public enum TimeCategory
    {
        Undefined,
        Issue,
        Environment
    }

}
