/*
 * Maps each listed FieldPosition enum value to its string id. The ids are public constants for
 * callers that need the raw string, and Mapping gathers them in one read-only dictionary keyed by
 * the enum.
 */
using System.Collections.Generic;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class FieldPositions
        {
            public const string PitcherId = "573d688d080cc2cbe8aecbb7";

            public const string CatcherId = "573d688d080cc2cbe8aecbb6";

            public const string FirstBaseId = "573d688d080cc2cbe8aecbb8";

            public const string SecondBaseId = "573d688d080cc2cbe8aecbb9";

            public const string ThirdBaseId = "580d63f31b427fb40b992b31";

            public const string ShortStopId = "573d688d080cc2cbe8aecbba";

            public const string LeftFieldId = "573d688d080cc2cbe8aecbbc";

            public const string CenterFieldId = "573d688d080cc2cbe8aecbbd";

            public const string RightFieldId = "573d688d080cc2cbe8aecbbe";

            /// <summary>
            /// These three constants lack the Id suffix of the others, but they play the same role
            /// in Mapping.
            /// </summary>
            public const string DesignatedHitter = "573d688d080cc2cbe8aecbbf";

            public const string DesignatedPlayer = "5e85b4d83b3b414290f46f3a";

            public const string ExtraHitter = "6204c785e859c8189551d27c";

            /// <summary>
            /// The collection initializer calls Add, so a repeated key would throw during type
            /// initialization. Reading a position that is missing from the map through the indexer
            /// throws KeyNotFoundException, while TryGetValue returns false instead. Exposing the
            /// dictionary as IReadOnlyDictionary keeps callers from adding entries without a cast.
            /// </summary>
            public static readonly IReadOnlyDictionary<FieldPosition, string> Mapping = new Dictionary<FieldPosition, string>
            {
                { FieldPosition.Pitcher, PitcherId },
                { FieldPosition.Catcher, CatcherId },
                { FieldPosition.FirstBase, FirstBaseId },
                { FieldPosition.SecondBase, SecondBaseId },
                { FieldPosition.ThirdBase, ThirdBaseId },
                { FieldPosition.ShortStop, ShortStopId },
                { FieldPosition.LeftField, LeftFieldId },
                { FieldPosition.CenterField, CenterFieldId },
                { FieldPosition.RightField, RightFieldId },
                { FieldPosition.DesignatedHitter, DesignatedHitter },
                { FieldPosition.DesignatedPlayer, DesignatedPlayer },
                { FieldPosition.ExtraHitter, ExtraHitter },
            };
        }
    }
}
