/*
 * Holds two umpire records, each a string id and a uint iid constant, and builds an Umpire object
 * from each pair with a first and last name. Changing a constant changes the matching object.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class Umpires
        {
            public const string SamHolbrookId = "58248a3f35be47a92741283a";

            public const uint SamHolbrookIid = 226923;

            public const string MarvinHudsonId = "58248a3f35be47a92741283d";

            public const uint MarvinHudsonIid = 226926;

            public static readonly Umpire SamHolbrook = new Umpire(new EntityId(SamHolbrookId, SamHolbrookIid), "Sam", "Holbrook");

            public static readonly Umpire MarvinHudson = new Umpire(new EntityId(MarvinHudsonId, MarvinHudsonIid), "Marvin", "Hudson");
        }
    }
}
