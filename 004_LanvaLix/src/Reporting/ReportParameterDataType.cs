/*
 * Report parameter data types numbered 1 to 8; the default 0 names no member.
 */
using System;

namespace LanvaLix.Reporting
{
    public enum ReportParameterDataType
    {
        String = 1,
        Integer = 2,
        FloatingPoint = 3,
        DateTime = 4,
        Sport = 5,
        Team = 6,
        League = 7,
        UploadAngle = 8
    }
}
