/*
 * Holds test player ids and ready Player objects. Each Player takes an EntityId, a sport id from
 * Sports and two Hand values. The longer overloads also take a date, two numbers, three place
 * strings and a Country. Some players appear only as id or iid constants, with no object.
 */
using System;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class Players
        {
            /// <summary>
            /// Marked DateTimeKind.Utc. DateTime comparisons ignore Kind, so it compares by ticks
            /// against the Local values from DateTime.Today used below.
            /// </summary>
            public static readonly DateTime MinBirthDate = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            public const string JulioTeheranId = "573d7056080cc2cbe8bf2e25";

            /// <summary>
            /// The iid constants here are uint, except one further down, which is declared as int.
            /// </summary>
            public const uint JulioTeheranIid = 192637;

            /// <summary>
            /// DateTime.Today is read once, when the class is initialized, so this player's date
            /// stays fixed for the life of the process, even after midnight.
            /// </summary>
            public static readonly Player JulioTeheran =
                new Player(new EntityId(JulioTeheranId, JulioTeheranIid), Sports.Baseball, "Julio", "Teheran", Hand.Right, Hand.Right, DateTime.Today, 11, 22, "Mexico City", "Los Angeles", "CA", Countries.Mexico);

            public const string JoePanikId = "573d7056080cc2cbe8bf2fe0";

            public const uint JoePanikIid = 193093;

            /// <summary>
            /// A shorter overload, with no place strings and no Country.
            /// </summary>
            public static readonly Player JoePanik =
                new Player(new EntityId(JoePanikId, JoePanikIid), Sports.Baseball, "Joe", "Panik", Hand.Right, Hand.Left, DateTime.Today, 33, 44);

            /// <summary>
            /// An iid with no id constant and no Player object.
            /// </summary>
            public const uint ArodysVizcainoIid = 193474;

            /// <summary>
            /// An id with no iid and no Player object.
            /// </summary>
            public const string MadisonBumgarnerId = "573d7056080cc2cbe8bf2fc3";

            /// <summary>
            /// From here, most player ids are written inline rather than as constants.
            /// </summary>
            public static readonly Player ChrisCapuano =
                new Player(new EntityId("573d7056080cc2cbe8bf2cd1", 192272), Sports.Baseball, "Chris", "Capuano", Hand.Left, Hand.Right, DateTime.Today, 55, 66);

            public const string RossStriplingId = "573d7590080cc2cbe8c2cbc9";

            public const uint RossStriplingIid = 193807;

            public static readonly Player RossStripling =
                new Player(new EntityId(RossStriplingId, RossStriplingIid), Sports.Baseball, "Ross", "Stripling", Hand.Left, Hand.Left, DateTime.Today, 77, 88);

            public const string KyleHendricksId = "573d7056080cc2cbe8bf2ca3";

            public const int KyleHendricksIid = 192226;

            /// <summary>
            /// The six-argument form, with no date, numbers, places or Country.
            /// </summary>
            public static readonly Player KyleHendricks =
                new Player(new EntityId(KyleHendricksId, KyleHendricksIid), Sports.Baseball, "Kyle", "Hendricks", Hand.Left, Hand.Left);

            public static readonly Player MattCain =
                new Player(new EntityId("573d7056080cc2cbe8bf2fbb", 193053), Sports.Baseball, "Matt", "Cain", Hand.Right, Hand.Right);

            public static readonly Player TrevorBrown =
                new Player(new EntityId("573d70cc080cc2cbe8bf3203", 193652), Sports.Baseball, "Trevor", "Brown", Hand.Right, Hand.Right);

            public static readonly Player ChaseUtley =
                new Player(new EntityId("573d7056080cc2cbe8bf2d93", 192466), Sports.Baseball, "Chase", "Utley", Hand.Right, Hand.Left);

            public const string CoreySeagerId = "573d70c0080cc2cbe8bf31e5";

            public static readonly Player CoreySeager =
                new Player(new EntityId(CoreySeagerId, 193619), Sports.Baseball, "Corey", "Seager", Hand.Right, Hand.Left);

            public static readonly Player JakeArietta =
                new Player(new EntityId("573d7056080cc2cbe8bf2c9d", 192220), Sports.Baseball, "Jake", "Arrieta", Hand.Left, Hand.Left);

            /// <summary>
            /// Passes null for the date and zeros for the two numbers, so the date argument accepts
            /// null.
            /// </summary>
            public static readonly Player JasonHeyward =
                new Player(new EntityId("573d7056080cc2cbe8bf2caf", 192238), Sports.Baseball, "Jason", "Heyward", Hand.Right, Hand.Right, null, 0, 0, "Tampa", "New York", "NY", Countries.Canada);

            /// <summary>
            /// Hand.Switch appears only here; the other players use Left, Right or Unknown.
            /// </summary>
            public static readonly Player DexterFowler =
                new Player(new EntityId("573d7056080cc2cbe8bf2cb5", 192246), Sports.Baseball, "Dexter", "Fowler", Hand.Left, Hand.Switch);

            public static readonly Player RajaiDavis =
                new Player(new EntityId("573d7056080cc2cbe8bf2d23", 192356), Sports.Baseball, "Rajai", "Davis", Hand.Left, Hand.Left);

            public static readonly Player JasonKipnis =
                new Player(new EntityId("573d7056080cc2cbe8bf2f62", 192965), Sports.Baseball, "Jason", "Kipnis", Hand.Left, Hand.Right);

            /// <summary>
            /// Hand.Unknown for both hands; the remaining players below use it too.
            /// </summary>
            public static readonly Player AlekManoah =
                new Player(new EntityId("58ce1eb04b8b5320c817a72a", 283110), Sports.Baseball, "Alek", "Manoah", Hand.Unknown, Hand.Unknown);

            /// <summary>
            /// The only player id constant among the Unknown-handed players, and its Player also
            /// uses the long form with a Country.
            /// </summary>
            public const string BradySingerId = "5e52ca0f7455336e875b7bb5";

            public static readonly Player BradySinger =
                new Player(new EntityId(BradySingerId, 503106), Sports.Baseball, "Brady", "Singer", Hand.Unknown, Hand.Unknown, null, 0, 0, "Springield", "New York", "NY", Countries.UnitedStates);

            public static readonly Player MarceloMartinez =
                new Player(new EntityId("5a4cc3bfc6deb2ec2b427edd", 345516), Sports.Baseball, "Marcelo", "Martinez", Hand.Unknown, Hand.Unknown);

            public static readonly Player KyleWright =
                new Player(new EntityId("582b876135be47a9274df56e", 252097), Sports.Baseball, "Kyle", "Wright", Hand.Unknown, Hand.Unknown);
        }
    }
}
