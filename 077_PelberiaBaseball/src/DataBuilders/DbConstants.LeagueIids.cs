/*
 * Gives one Kbo league id per environment name, in Green, Orange and Yellow. Leagues.KboId holds
 * the same value as Green.KboId, but as its own literal, so the two are not linked.
 */
namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static partial class Leagues
        {
            public static class Green
            {
                public const string KboId = "5a838e644b8b53af9450902b";
            }

            public static class Orange
            {
                public const string KboId = "5a838fcd4b8b4e0c8c7a10f7";
            }

            public static class Yellow
            {
                public const string KboId = "5a742ac38e614d05acb4d1f0";
            }
        }
    }
}
