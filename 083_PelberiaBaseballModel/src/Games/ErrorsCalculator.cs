/*
 * Counts the errors charged on a play from the at-bat result, the fielding errors and the
 * base-running outcomes, using the first rule that applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Model.Games
{
    public static class ErrorsCalculator
    {
        public static Int32 GetNumOfErrors(AtBatResult abResult, IEnumerable<FieldingErrors> fieldingErrors, IEnumerable<BaseRunningType> baseRunningResults) {
            if (abResult == AtBatResult.CatcherInterference)
                return 1;
            // None and FanInterference add nothing, and every other value adds what
            // GetCountOfFlagsSetOnEnum returns; fieldingErrors must not be null, but a null
            // baseRunningResults is allowed.
            var fldErrCount = fieldingErrors.Where(fe => fe != FieldingErrors.None && fe != FieldingErrors.FanInterference).Sum(Helpers.GetCountOfFlagsSetOnEnum);
            if (fldErrCount > 0)
                return fldErrCount;
            if (baseRunningResults?.Any(r => r.IsError()) == true)
                return 1;
            return abResult == AtBatResult.FieldError ? 1 : 0;
        }
    }
}
