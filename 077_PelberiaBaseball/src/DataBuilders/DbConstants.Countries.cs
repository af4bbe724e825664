/*
 * Builds four Country objects whose string id and iid are the same small number, such as "1" and
 * 1; Players passes some of them as its last constructor argument.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class Countries
        {
            public static readonly Country UnitedStates = new Country(new EntityId("1", 1), "United States");

            public static readonly Country Canada = new Country(new EntityId("2", 2), "Canada");

            public static readonly Country Japan = new Country(new EntityId("3", 3), "Japan");

            public static readonly Country Mexico = new Country(new EntityId("4", 4), "Mexico");
        }
    }
}
