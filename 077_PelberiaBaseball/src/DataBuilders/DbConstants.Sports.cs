/*
 * Holds sport ids, names and EntityId values, and maps an id string back to its sport name.
 */
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class Sports
        {
            public const string BaseballId = "570aaedc46c5d11de0f8c0bd";

            public const uint BaseballIid = 2;

            /// <summary>
            /// nameof yields "Baseball" at compile time from the EntityId field below, so renaming
            /// that field also renames this value; SoftballName works the same way.
            /// </summary>
            public const string BaseballName = nameof(Baseball);

            public const string SoftballId = "5e1fac20b57e1521c892accb";

            public const uint SoftballIid = 10;

            public const string SoftballName = nameof(Softball);

            /// <summary>
            /// Basketball has a name but no iid and no EntityId.
            /// </summary>
            public const string BasketballId = "570aaedc46c5d11de0f8c0bc";

            public const string BasketballName = "Basketball";

            /// <summary>
            /// The case labels are the id constants, matched exactly. A null or unmatched id
            /// returns null rather than throwing, unlike the other lookups in DbConstants.
            /// </summary>
            public static string GetNameById(string id)
            {
                switch (id)
                {
                    case BaseballId:
                        return BaseballName;

                    case SoftballId:
                        return SoftballName;

                    case BasketballId:
                        return BasketballName;

                    default:
                        return null;
                }
            }

            public static readonly EntityId Baseball = new EntityId(BaseballId, BaseballIid);

            public static readonly EntityId Softball = new EntityId(SoftballId, SoftballIid);
        }
    }
}
