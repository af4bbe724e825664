/*
 * Holds one stadium's string id, a zero value in the YankeesStadiumIod constant, and the Stadium
 * object built from the two as its EntityId.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class Stadiums
        {
            public const string YankeesStadiumId = "573d7055080cc2cbe8bf2c4e";

            public const int YankeesStadiumIod = 0;

            public static readonly Stadium YankeesStadium = new Stadium(new EntityId(YankeesStadiumId, YankeesStadiumIod), "Yankee Stadium");
        }
    }
}
